/*
 * Erases saved game data and then quits. The object survives scene loads and deactivates every
 * other active GameObject. It waits for the end of the frame, deletes the "TycoonSave" saves and
 * all PlayerPrefs, waits again and calls Application.Quit.
 */
using System.Collections;
using UnityEngine;

public class DebugDataWipe : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        StartCoroutine(data_wipe_coroutine());
    }

    private IEnumerator data_wipe_coroutine()
    {
        // FindObjectsOfType returns only active objects, so objects that are already inactive are
        // left as they are.
        GameObject[] all_objects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject obj in all_objects)
        {
            if (obj != gameObject)
            {
                obj.SetActive(false);
            }
        }

        yield return GameHelper.WAIT_FOR_END_OF_FRAME;

        SaveSystem.delete_all("TycoonSave");
        PlayerPrefs.DeleteAll();

        yield return GameHelper.WAIT_FOR_END_OF_FRAME;

        Application.Quit();
    }
}

/*
 * In the editor, when the loading scene has not been shown yet, destroys every other GameObject
 * and loads build scene 0; otherwise the component removes itself and the scene runs as is.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingSceneRedirect : MonoBehaviour
{
    private void Awake()
    {
        if (LoadingSceneLogic.LoadingSceneShown || !Application.isEditor)
        {
            GameHelper.destroy_component(this);
            return;
        }

        GameObject[] objects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        for (int i = 0; i < objects.Length; i++)
        {
            if (objects[i] == gameObject)
                continue;

            DestroyImmediate(objects[i]);
        }

        SceneManager.LoadScene(0);
    }
}

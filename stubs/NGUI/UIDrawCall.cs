// Stands in for NGUI's UIDrawCall: the batch a widget is drawn in (never made here, as nothing is drawn).
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public int renderQueue;
}

/*
 * Copies the configured sorting layer name and order onto a renderer every frame, in the editor as
 * well (ExecuteInEditMode), and falls back to this object's own Renderer when none is assigned.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetSortingLayer : MonoBehaviour
{
    public Renderer MyRenderer;
    public string MySortingLayer;
    public int MySortingOrderInLayer;

    // Use this for initialization
    void Start ()
    {
        if (MyRenderer == null)
        {
            MyRenderer = GetComponent<Renderer>();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (MyRenderer == null)
        {
            MyRenderer = GetComponent<Renderer>();
        }
        MyRenderer.sortingLayerName = MySortingLayer;
        MyRenderer.sortingOrder = MySortingOrderInLayer;
    }
}

using UnityEngine;

// Puts an AF_SPRITE_ANI mesh into the NGUI draw order: depth like a widget's;
// __Last_renderQueue = -1 asks for the render queue to be set again.
public class AF_NGUI : MonoBehaviour {

    public int depth;

    public int __Last_renderQueue = -1;
}

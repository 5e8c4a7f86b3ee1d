/*
 * Holds a width and height for its required Camera and can build a black background camera beside
 * it, but Awake removes this component as soon as it wakes.
 */
using UnityEngine;

[RequireComponent( typeof( Camera ) )]
public class AspectAdjustCamera : MonoBehaviour
{
    public float width;
    public float height;

    void Awake()
    {
        Destroy( this );
    }

    /// <summary>
    /// Places a camera under the same parent at depth -99 so it renders first; a culling mask of 0
    /// draws no objects, so it only clears to black.
    /// </summary>
    void CreateBackgroundCamera()
    {
        GameObject fobj;
        Camera camera;
        fobj = new GameObject( "Background Color Camera" );
        fobj.transform.SetParent( this.transform.parent );
        camera = fobj.AddComponent<Camera>();
        camera.depth = -99;
        camera.fieldOfView = 1;
        camera.farClipPlane = 1.1f;
        camera.nearClipPlane = 1f;
        camera.cullingMask = 0;
        camera.depthTextureMode = DepthTextureMode.None;
        camera.backgroundColor = Color.black;
        camera.renderingPath = RenderingPath.VertexLit;
        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.useOcclusionCulling = false;
        fobj.hideFlags = HideFlags.NotEditable;
    }
}

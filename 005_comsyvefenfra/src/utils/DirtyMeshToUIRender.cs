/*
 * Shows a mesh inside a UI canvas by handing the child MeshFilter's shared mesh and a UI/Default
 * copy of its material to this object's CanvasRenderer, optionally limiting a child
 * SpineSetupController to the head. Start gathers the components and builds the material.
 * LateUpdate pushes the mesh again every frame when UpdateUIMeshInUpdate is set, and otherwise
 * only on the first LateUpdate.
 */
using com.syvefen.fra.spine;
using UnityEngine;

namespace com.syvefen.fra.utils
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class DirtyMeshToUIRender : MonoBehaviour
    {
        public float Scale = 1.0f;

        private CanvasRenderer _canvasRenderer;
        private Mesh _mesh;
        private Material _material;
        private Material _UIMaterial;

        private SpineSetupController _spineSetupController;

        public bool UpdateUIMeshInUpdate;
        public bool HeadOnly;

        private bool _hasRun;

        private void Start()
        {
            _canvasRenderer = GetComponent<CanvasRenderer>();
            _mesh = GetComponentInChildren<MeshFilter>().sharedMesh;
            _material = GetComponentInChildren<MeshRenderer>().sharedMaterial;

            _spineSetupController = GetComponentInChildren<SpineSetupController>();
            if (HeadOnly)
            {
                // Everything is hidden first, so only the head remains visible.
                _spineSetupController.HideAllAttachments();
                _spineSetupController.ShowHead();
            }

            // The new material takes the source material's properties but draws with the UI
            // shader, so the canvas can render it.
            _UIMaterial = new Material(Shader.Find("UI/Default"));
            _UIMaterial.CopyPropertiesFromMaterial(_material);
            _UIMaterial.shader = Shader.Find("UI/Default");

            SetCanvasMeshAndMaterial();

            var rectTrans = GetComponent<RectTransform>();
            // Scale multiplies the current local scale once, at start.
            rectTrans.localScale *= Scale;
        }

        private void LateUpdate()
        {
            if (UpdateUIMeshInUpdate || !_hasRun)
            {
                _hasRun = true;
                SetCanvasMeshAndMaterial();
            }
        }

        private void SetCanvasMeshAndMaterial()
        {
            // Clearing first leaves the renderer holding only this mesh and material.
            _canvasRenderer.Clear();
            _canvasRenderer.SetMaterial(_UIMaterial, null);
            _canvasRenderer.SetMesh(_mesh);
        }
    }
}

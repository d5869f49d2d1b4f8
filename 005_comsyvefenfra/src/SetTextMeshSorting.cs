/*
 * At start, puts this object's MeshRenderer on the sorting layer named by LayerName.
 */
using UnityEngine;

public class SetTextMeshSorting : MonoBehaviour
{
    public string LayerName;
    MeshRenderer _text;
    
    void Start()
    {
        _text = GetComponent<MeshRenderer>();
        // An empty name or missing renderer leaves the sorting layer unchanged.
        if( _text != null && LayerName.Length > 0 )
        {
            _text.sortingLayerName = LayerName;
        }
    }
    
    void Update()
    {
        
    }
}

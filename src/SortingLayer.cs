/*
 * Keeps all Renderers on this object in the serialized sorting layer and order, reapplying them on
 * load and on inspector edits, even in edit mode.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
[ExecuteInEditMode]
public class SortingLayer : MonoBehaviour
{
    [SerializeField]
    int orderInLayer;

    Renderer _renderer;

    void Awake() {
        // Assigning through the properties pushes the serialized values to the renderers.
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }
    void OnValidate() {
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }

    [SortingLayer]
    [SerializeField]
    string layerName = "Default";

    public string LayerName {
        get { return layerName;}
        set {
            layerName = value;
            // Covers every Renderer on this object.
            foreach (var _renderer in GetComponents<Renderer>()) {
                _renderer.sortingLayerName = layerName;
            }
        }
    }
    public int OrderInLayer {
        get { return orderInLayer;}
        set {
            orderInLayer = value;
            foreach (var _renderer in GetComponents<Renderer>()) {
                _renderer.sortingOrder = orderInLayer;
            }
        }
    }
}

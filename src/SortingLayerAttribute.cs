/*
 * Marker attribute placed on the layer name field of SortingLayer.
 */
using UnityEngine;

class SortingLayerAttribute : PropertyAttribute
{}

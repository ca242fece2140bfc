/*
 * Gives every Renderer and ParticleSystem object under a root its own non-root copy of this
 * component, and each copy destroys the materials of the Renderer on its object when that object
 * is destroyed.
 */
using System;
using UnityEngine;

public class AutoDestroyMaterials : MonoBehaviour
{

    [NonSerialized]
    public bool IsRoot = true;

    void Start()
    {
        // Only the root spreads the component, because copies get IsRoot false right after
        // AddComponent, before their own Start runs, so their Start does nothing.
        if (IsRoot)
        {   // Aタグ付きオブジェクトのマテリアル全てにコンポーネントを付加する
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
            {
                // マテリアル数がはっきりしないので子供ではなく自分に付加する
                renderer.gameObject.AddComponent<AutoDestroyMaterials>().IsRoot = false;
            }

            foreach (ParticleSystem particleSystem in GetComponentsInChildren<ParticleSystem>())
            {
                // マテリアル数がはっきりしないので子供ではなく自分に付加する
                particleSystem.gameObject.AddComponent<AutoDestroyMaterials>().IsRoot = false;
            }
        }
    }

    /// <summary>
    /// 停止状態で表示した際に処理を開始するため、マテリアルの取得・付加処理を開始する
    /// </summary>
    public void kickStartProc()
    {
        Start();
    }

    void OnDestroy()
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer != null && renderer.materials != null)
        {
            foreach (Material material in renderer.materials)
            {
                DestroyImmediate(material);
            }
        }
    }
}

/*
 * A component whose only method, Start, runs no code.
 */
using UnityEngine;

public class GetCharaDetail : MonoBehaviour {

    private void Start() {
    }
}

/*
 * MonoBehaviour exposing the goes array in the Inspector, with empty Start and Update.
 */
using UnityEngine;
using VelroVia;

public class testreference:MonoBehaviour {
    public GameObject[] goes;
    void Start() {
    }

    void Update() {

    }

}

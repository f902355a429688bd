/*
 * Empty behaviour: Start and Update do nothing.
 */
using UnityEngine;

public class glow : MonoBehaviour {
    void Start() {
    
    }
    
    void Update() {
    
    }
}

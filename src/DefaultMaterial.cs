/*
 * Sets this object's renderer material, falling back to the serialized default material when null
 * is passed.
 */
using UnityEngine;

public class DefaultMaterial : MonoBehaviour {
  [SerializeField]
  private Material default_material;

  public void SetMaterial(Material mate) {
    if (null == mate) {
      GetComponent<Renderer> ().material = default_material;
    } else {
      GetComponent<Renderer> ().material = mate;
    }
  }
}

using UnityEngine;

public class Egg : MonoBehaviour {
  public float moveSpeed;
  Animator animator;

  // Start is called before the first frame update
  void Start () {
    animator = GetComponent<Animator> ();
  }

  // Update is called once per frame
  void Update () {
    Vector2 pos = Camera.main.WorldToScreenPoint (transform.position);
    // An egg is destroyed once its screen x leaves the view, so eggs that walk off don't pile up.
    if (pos.x > Screen.width || pos.x < 0) {
      Destroy (gameObject);
    }
    if (animator.GetBool ("hatched")) {
      transform.Translate (new Vector3 (moveSpeed, 0, 0));
    }
  }

  public void setWalkSpeed (float speed) {
    moveSpeed = speed;
  }
}

/*
 * Collects a point when a Player-tagged collider enters its trigger: it plays effects and sound,
 * adds score, hides the point and shakes the camera.
 */
using UnityEngine;

public class PointCollision : MonoBehaviour {

    public GameObject PointObject;

    ParticleSystem FXParticle;
    Rigidbody2D rigid;
    Animation anim;

    void Start()
    {
        FXParticle = GameManager.CurrentManager.PointFX;
        rigid = GetComponent<Rigidbody2D>();
        anim = GetComponentInChildren<Animation>();
    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Player"))
        {
            // The particle system is shared from GameManager, so it is moved to this point before
            // it plays.
            FXParticle.transform.position = transform.position;
            FXParticle.Play();
			SfxController.Instance.PlayScoreSound ();
            GameManager.CurrentManager.UpdateScore();
            PointObject.SetActive(false);
            CameraController.Instance.ShakeCamera();
        }
    }
}

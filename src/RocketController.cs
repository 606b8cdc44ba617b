/*
 * Animates a rocket launch: the fire flickers through an endless punch-scale loop while the rocket
 * rises from below its rest point and then speeds away upward. Both legs spawn exhaust particles;
 * at the end the rocket hides and calls action.
 */
using UnityEngine;
using DG.Tweening;

public class RocketController : MonoBehaviour {

  public ParticleSystem rocketEffect;
  public GameObject fire;

  public void Launch(float duration, TweenCallback action = null) {
    fire.transform.DOKill();
    fire.transform.localScale = Vector2.one;
    fire.transform.DOPunchScale(new Vector2(0, 1.0f), 0.1f, 10)
      .SetEase(Ease.OutExpo)
      .SetLoops(-1);
    transform.DOKill();
    // Starts 11 units below rest, takes 30% of the duration to reach 0, and the remaining 70% to
    // reach 11 above.
    transform.localPosition = new Vector2(0, -22.0f * 0.5f);
    gameObject.SetActive(true);
    transform.DOLocalMoveY(0, duration * 0.3f).SetEase(Ease.OutQuad)
      .OnUpdate(AddEffect)
      .OnComplete(delegate() {
        transform.DOLocalMoveY(22.0f * 0.5f, duration * 0.7f).SetEase(Ease.InBack)
          .OnUpdate(AddEffect)
          .OnComplete(delegate() {
            // The fire loop is endless, so it must be killed before hiding.
            fire.transform.DOKill();
            gameObject.SetActive(false);
            if (action != null) action();
          });
      });
  }

  void AddEffect() {
    if (Time.frameCount % 5 == 0) {
      var particle = Instantiate(rocketEffect);
      // Particles appear 0.3 sprite heights below the rocket's centre and are parented to its
      // parent so they stay behind as it moves.
      particle.transform.position = new Vector2(transform.position.x, transform.position.y + GetComponent<SpriteRenderer>().size.y * -0.3f);
      particle.transform.SetParent(transform.parent);
    }
  }
}

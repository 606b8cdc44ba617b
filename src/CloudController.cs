/*
 * Swings a cloud through a looping arc around its parent's pivot. Several clouds are spread out by
 * phase.
 */
using DG.Tweening;
using UnityEngine;

public class CloudController : MonoBehaviour
{
    public GameObject main;

    private Tweener tweener;

    public void Init(float duration, int idx, int total)
    {
        Reset();
        transform.localRotation = Quaternion.Euler(0, 0, total * -5);
        tweener = transform.DOLocalRotate(new Vector3(0, 0, total * 10), duration, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).OnStepComplete(Reset).SetLoops(-1);
        // Jumps into the loop at idx/total of the duration. For example, total 4, idx 1 and
        // duration 8 start at 2 s, a quarter of the way through the 40-degree sweep that begins at
        // -20.
        tweener.Goto(duration * idx / total, true);
    }

    public void Reset()
    {
        // Runs at the end of each loop through OnStepComplete and gives the cloud a new height
        // between 14 and 15. Pause and Play need Init to have created the tweener.
        main.transform.localPosition = new Vector2(0, Random.Range(14f, 15f));
    }

    public void Pause()
    {
        tweener.Pause();
    }

    public void Play()
    {
        tweener.Play();
    }
}

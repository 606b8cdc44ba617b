/*
 * One tile of the collection grid: a cat built from the given data, with a placeholder picture
 * shown instead when the cat is not owned. Init leaves the tile hidden. Show scales it up and
 * starts the cat's face animation. Hide stops the face and scales the tile down before
 * deactivating it.
 */
using DG.Tweening;
using UnityEngine;

public class CollectionItem : MonoBehaviour
{
    public CatController catController;

    public GameObject picture;

    public TextMesh pointLabel;

    private GameController gameController;

    private CatController cat;

    private CatData data;

    public void Init(GameController gController, CatData catData, Canvas canvas)
    {
        gameController = gController;
        data = catData;
        cat = Instantiate(catController);
        cat.InitForCollection(gameController, catData.id, canvas.sortingLayerName, canvas.sortingOrder);
        // Copies the placeholder's scale so the cat fills the same space.
        cat.transform.localScale = picture.transform.localScale;
        cat.transform.SetParent(transform, false);
        pointLabel.text = data.point.ToString();

        Hide(0f);
    }

    public void SetExist(bool isExist)
    {
        cat.gameObject.SetActive(isExist);
        picture.gameObject.SetActive(!isExist);
    }

    public void Show(float duration)
    {
        // Killing a running Hide tween keeps its OnComplete from deactivating the tile after it is
        // shown again.
        transform.DOKill(false);
        gameObject.SetActive(true);
        transform.DOScale(Vector2.one, duration).SetEase(Ease.OutBack);
        cat.MoveFaceRandom();
        cat.ChangeFaceRandom();
    }

    public void Hide(float duration)
    {
        cat.StopFace();
        transform.DOKill(false);
        transform.DOScale(Vector2.zero, duration).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public CatData GetData()
    {
        return data;
    }
}

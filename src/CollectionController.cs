/*
 * Builds a grid of collection items, one per CatData, and fades the panel in and out. Init lays
 * the items out in rows of five under collectionBox and ends hidden. Show first refreshes which
 * cats the player owns, then fades the panel in, reveals the items and slides the title and close
 * button into place. Hide reverses these steps, and Close plays a sound and returns home once
 * hiding has finished.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CollectionController : MonoBehaviour
{
    public GameObject completed;

    public CollectionItem collectionItem;

    public GameObject collectionBox;

    public RectTransform title;

    public RectTransform closeButton;

    private GameController gameController;

    private PlayerData playerData;

    private List<CollectionItem> collectionList;

    public void Init(GameController gController, List<CatData> catDataList, Canvas canvas)
    {
        // The bottom-left screen corner in world units, negated and scaled, sets the grid area.
        // With the camera centered on the origin, this is 95% of the visible width and 67.5% of
        // the height.
        Vector2 visibleSize = Camera.main.ScreenToWorldPoint(Vector2.zero);
        visibleSize.x *= -1.9f;
        visibleSize.y *= -1.35f;
        int horizontalCount = 5;

        // Integer division, so 20 cats give 4 rows. Extra cats past the last full row are still
        // placed on a further row, below the computed area.
        int verticalCount = catDataList.Count / horizontalCount;
        Vector2 itemSize = new Vector2(visibleSize.x / horizontalCount, visibleSize.y / verticalCount);

        gameController = gController;
        playerData = gameController.GetPlayerData();
        collectionList = new List<CollectionItem>();
        for (int i = 0; i < catDataList.Count; i++)
        {
            CollectionItem item = Instantiate(collectionItem);
            item.Init(gameController, catDataList[i], canvas);
            // Column is i % 5 and row is i / 5, each centered in its cell. For example, an area 10
            // wide gives cells 2 wide, and column 0 sits at (2 - 10) / 2 = -4. Parenting
            // afterwards with worldPositionStays false keeps this as the local position under
            // collectionBox.
            item.transform.localPosition = new Vector2((itemSize.x - visibleSize.x) / 2 + itemSize.x * (i % horizontalCount), (visibleSize.y - itemSize.y) / 2 - itemSize.y * (i / horizontalCount));
            item.gameObject.SetActive(false);
            item.transform.SetParent(collectionBox.transform, false);
            collectionList.Add(item);
        }

        // This call comes after gameController is assigned, because Hide fades through it.
        Hide(0f);
    }

    private void Reset()
    {
        int count = 0;
        for (int i = 0; i < collectionList.Count; i++)
        {
            // An item counts as owned when its cat id appears in the player's catIDList.
            if (playerData.catIDList.IndexOf(collectionList[i].GetData().id) < 0)
            {
                collectionList[i].SetExist(false);
            }
            else
            {
                collectionList[i].SetExist(true);
                count++;
            }
        }

        // The completed badge shows only when every item is owned.
        completed.SetActive(count >= collectionList.Count);
    }

    public void Show(float duration, TweenCallback action = null)
    {
        Reset();
        gameObject.SetActive(true);
        gameController.Fade(gameObject, 1, duration, 0, () =>
        {
            collectionBox.SetActive(true);
            foreach (CollectionItem item in collectionList)
            {
                item.Show(duration);
            }
        });
        title.DOAnchorPosY(-110, duration).SetEase(Ease.OutBack).SetDelay(duration / 3);
        // Highlighting and the caller's action run only after the close button has arrived, which
        // starts a third of the duration late.
        closeButton.DOAnchorPosY(80, duration).SetDelay(duration / 3).OnComplete(() =>
        {
            gameController.Highlighting(closeButton.gameObject);
            if (action != null)
            {
                action();
            }
        });
    }

    public void Hide(float duration, TweenCallback action = null)
    {
        gameController.Fade(gameObject, 0, duration, duration / 3, () =>
        {
            collectionBox.SetActive(false);
            gameObject.SetActive(false);
            if (action != null)
            {
                action();
            }
        });


        foreach (CollectionItem item in collectionList)
        {
            item.Hide(duration);
        }

        title.DOAnchorPosY(60, duration).SetEase(Ease.InBack);
        // Killing the pending Show slide keeps its OnComplete from highlighting the button or
        // running the action after hiding has begun.
        closeButton.DOKill(false);
        closeButton.DOAnchorPosY(-60, duration);
    }

    public void Close()
    {
        gameController.PlaySE("Ok", 0.8f);
        Hide(0.3f, gameController.ShowHome);
    }
}

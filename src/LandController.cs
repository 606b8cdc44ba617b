/*
 * Builds and animates a playfield of cats. ResetCat clears the field and picks a formation, a
 * motion and a jump style, either passed in or chosen at random with each choice limited by the
 * previous one. It then spawns one cat per id and places it. LateUpdate re-sorts catList by height
 * every frame, and GetCatSortingOrder reads that order. Correct, RemoveCat, Runaway and Hint act
 * on the same list. Show and Hide rotate the land in and out and play or pause its clouds.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Purchasing;

public class LandController : MonoBehaviour {
    /// <summary>
    /// Cat counts for which a random layout never uses the grid: such counts get a circle 40% of
    /// the time and a scattered layout otherwise.
    /// </summary>
    List<int> RoundFormationOnly = new List<int>()
    {
        5,
        7,
        10,
        11,
        13,
        14,
        15
    };
	public const int FormationRandom = 0;
	public const int FormationCircle = 1;
	public const int FormationGrid = 2;

	public const int MotionNone = 0;
	public const int MotionRandom = 1;
    public const int MotionWaveA = 2;
    public const int MotionWaveB = 3;
	public const int MotionClockwise = 4;
	public const int MotionCounterclockwise = 5;

	public const int JumpNone = 0;
	public const int JumpRandom = 1;
	public const int JumpRoll = 2;
	public const int JumpSync = 3;
	public const int JumpAlternate = 4;
    
    private const int CloudNum = 5;
	public CatController catController;
    public GameObject field;
    public GameObject frame;
	public CloudController cloud;
    public SpriteRenderer foreground;
    public SpriteRenderer background;

    /// <summary>
    /// Excluded from Unity serialization, so these hold only runtime state set through Init and
    /// ResetCat.
    /// </summary>
    [System.NonSerialized]
    public GameController gameController;
	[System.NonSerialized]
	public List<CatController> catList = new List<CatController>();
    [System.NonSerialized]
    public List<CloudController> cloudList = new List<CloudController>();

    private bool hintShowing = false;

	public virtual void Init(GameController gController) {
		gameController = gController;

        hintShowing = false;
        // Makes the frame as wide as -2 times the world x of the screen's left edge. That equals
        // the full visible width when the view is centred on x = 0.
        frame.transform.localScale = new Vector2(Camera.main.ScreenToWorldPoint(Vector2.zero).x * -2f, frame.transform.localScale.y);

        for (int i = 0; i < CloudNum; i++) {
			var cl = Instantiate<CloudController>(cloud);
			cl.transform.SetParent(transform, false);
            cl.Init(50f, i, CloudNum);
			cloudList.Add(cl);
        }
    }

	/// <summary>
	/// Sorting runs every frame, because moving cats change height.
	/// </summary>
	protected virtual void LateUpdate() {
		if (catList.Count > 0) {
			catList.Sort(SortCat);
		}
	}

    /// <summary>
    /// Sorts by descending local y, so cats higher on the field come first and those lower down get
    /// larger indices.
    /// </summary>
    public virtual int SortCat(CatController a, CatController b) {
        float y1 = a.transform.localPosition.y;
        float y2 = b.transform.localPosition.y;
        return y2.CompareTo(y1);
    }

    public virtual void Clear() {
        catList.Clear();

        // すでにセットされているキャラをすべて消す
        foreach (Transform child in field.transform) {
            Destroy(child.gameObject);
        }
    }

    public void ResetLand(Sprite foreSprite, Sprite backSprite) {
        foreground.sprite = foreSprite;
        background.sprite = backSprite;
    }

	/// <summary>
	/// A negative formation, motion or jump means choose at random. Worked example with 6 ids:
	/// scale is 0.2 + 1.2/6 = 0.4. roundLength is frame width × 0.2/0.6. There are 2 rows and 3
	/// columns. The frame height becomes 3.2 and each cell is a third of the width by 1.6.
	/// </summary>
	public void ResetCat(int targetId, List<int> idList, int star, int formation = -1, int motion = -1, int jump = -1) {
		Clear();

        var catNum = idList.Count;
		float catScale = Mathf.Clamp(0.2f + 1.2f / catNum, 0.2f, 0.8f);
		float roundLength = frame.transform.localScale.x * 0.2f / (0.2f + catScale);
        
        int row = 1;
        if (catNum >= 13) {
            row = 4;
        } else if (catNum >= 9) {
            row = 3;
        } else if (catNum >= 4) {
            row = 2;
        }
        
        var col = Mathf.CeilToInt((float)catNum / row);
        
        Vector2 frameSize = frame.transform.localScale;
        frameSize.y = row * 1.6f;
        Vector2 gridSize = new Vector2(frameSize.x / col, frameSize.y / row);

		// 陣形決め
		int useFormation = formation;
		// Outside the list, a random layout gives 25% circle, 25% grid and 50% scattered.
		if (useFormation < 0) {
			useFormation = FormationRandom;
            float r = UnityEngine.Random.Range(0.0f, 1.0f);

            if (RoundFormationOnly.IndexOf(catNum) >= 0)
            {
                if (r < 0.4f)
                {
                    useFormation = FormationCircle;
                }
            }
            else
            {
                if (r < 0.25f)
                {
                    useFormation = FormationCircle;
                }
                else if (r < 0.5f)
                {
                    useFormation = FormationGrid;
                }
            }
           
		}

		int useMotion = motion;
		if (useMotion < 0) {
			int[] motions;
			if (useFormation == FormationGrid) {
				motions = new int[] { MotionNone, MotionRandom, MotionWaveA, MotionWaveB};
			} else if (useFormation == FormationCircle) {
				motions = new int[] { MotionCounterclockwise, MotionClockwise, MotionNone, MotionRandom};
			} else {
				// A scattered formation only ever gets random motion.
				motions = new int[] { MotionRandom };
			}
			useMotion = motions[UnityEngine.Random.Range(0, motions.Length)];
		}

		int useJump = jump;
		if (useJump < 0) {
			int[] jumps;
			if (useMotion == MotionClockwise || useMotion == MotionCounterclockwise || useMotion == MotionWaveA || useMotion == MotionWaveB) {
				jumps = new int[] { JumpSync, JumpAlternate};
			} else if (useMotion == MotionRandom) {
				jumps = new int[] { JumpRandom };
			} else if (useFormation == FormationRandom) {
                jumps = new int[] { JumpNone, JumpRandom, JumpRoll };
			} else {
				jumps = new int[] { JumpNone, JumpRandom, JumpRoll, JumpSync, JumpAlternate };
			}

			useJump = jumps[UnityEngine.Random.Range(0, jumps.Length)];
		}

		// The frame is shown only for random motion.
		frame.SetActive(useMotion == MotionRandom);
		
		for (int i = 0; i < catNum; i++) {
			var catId = idList[i];
            var newCat = Instantiate(catController);
			var isTarget = (catId == targetId);
            newCat.InitForGame(gameController, this, catId, isTarget);
            // At most `star` target cats get a star, taken in idList order.
            if (isTarget && star > 0) {
                newCat.HasStar();
                star--;
            }
            
            // サイズ
            newCat.transform.localScale = new Vector2(catScale, catScale);
            newCat.SetTrigger(true);

            // 陣形
            if (useFormation == FormationCircle) {
				newCat.SetRoundPosition(roundLength, (float)i / catNum);
            } else if (useFormation == FormationGrid) {
                // For example, with 3 columns and i = 4, x is 0 (middle column) and y is 0.8 - 1.6
                // + 0.04 = -0.76. The small i × 0.01 term keeps each cat's y distinct, so the
                // height sort has no ties.
                newCat.transform.localPosition = new Vector2(
                    (gridSize.x - frameSize.x)/2f + gridSize.x * (i % col),
                    (frameSize.y - gridSize.y)/2f - gridSize.y * (i/col) + i * 0.01f);
            } else {
                newCat.transform.localPosition = UnityEngine.Random.insideUnitCircle * roundLength;
            }

            // 規則
            if (useMotion == MotionCounterclockwise) {
				newCat.MoveRound(roundLength, false, (float)i / catNum, 10);
			} else if (useMotion == MotionClockwise) {
				newCat.MoveRound(roundLength, true, (float)i / catNum, 10);
			} else if (useMotion == MotionRandom) {
                newCat.SetTrigger(false);
				newCat.MoveRandom();
			} else if (useMotion == MotionWaveA || useMotion == MotionWaveB) {
				// Shifting left by a quarter cell and then ping-ponging half a cell right makes
				// each cat sway ±gridSize.x/4 around its slot. WaveA phases by index, and WaveB
				// alternates phase by row.
				newCat.transform.localPosition = new Vector2(newCat.transform.localPosition.x - gridSize.x / 4, newCat.transform.localPosition.y);

				Vector2 toPosition = new Vector2(newCat.transform.localPosition.x + gridSize.x / 2, newCat.transform.localPosition.y);
				if (useMotion == MotionWaveA) {
					newCat.MovePingPong(toPosition, (float)i / catNum, 3f);
				} else {
					newCat.MovePingPong(toPosition, (i / col) % 2 == 0 ? 0 : 0.5f, 3f);
				}
			} else {
				newCat.MoveFaceRandom();
			}

            // ジャンプ
			if (useJump == JumpRandom) {
				newCat.Jump(0.3f, 2, true, 0);
			} else if (useJump == JumpRoll) {
				newCat.Grad();
			} else if (useJump == JumpSync) {
				newCat.Jump(1, 1, false, 0);
			} else if (useJump == JumpAlternate) {
				newCat.Jump(1, 1, false, (i % 2 == 0) ? 0 : 0.5f);
			}

            // 描画するため親にセットする
            newCat.transform.SetParent(field.transform, false);
            catList.Add(newCat);
		}
    }

    public void Show(float duration, bool reverse = false, TweenCallback action = null) {
        cloudList.ForEach(cl => { cl.Play(); });
		transform.DOKill(false);
		transform.localRotation = Quaternion.Euler(0, 0, reverse ? 60 : -60);

        gameObject.SetActive(true);
        gameController.Fade(foreground.gameObject, 1f, duration);
		transform.DOLocalRotate(Vector3.zero, duration, RotateMode.Fast).SetEase(Ease.InOutQuad).OnComplete(action);
	}

	public void Hide(float duration, bool reverse = false, TweenCallback action = null) {
		transform.DOKill(false);
		hintShowing = false;
		gameController.Fade(foreground.gameObject, 0f, duration);
		transform.DOLocalRotate(new Vector3(0, 0, reverse ? -60 : 60), duration, RotateMode.Fast).SetEase(Ease.InOutQuad).OnComplete(() => {
            gameObject.SetActive(false);
            cloudList.ForEach(cl => { cl.Pause(); });
			action?.Invoke();
		});
    }

	public virtual int GetCatSortingOrder(CatController cat) {
        // Returns the cat's index in the height-sorted list, or 0 if the cat is not in it.
        for (int i = 0; i < catList.Count; i++) {
            if (cat == catList[i]) return i;
        }
        return 0;
    }

	public virtual void RemoveCat(CatController cat) {
		catList.Remove(cat);
		Destroy(cat.gameObject);
    }

    public void Runaway() {
        foreach (var cat in catList) {
            cat.Runaway();
        }
    }

	/// <summary>
	/// Success is called only when no target cat remains that is not frozen. Until then, each
	/// correct pick just adds energy and a point.
	/// </summary>
	public virtual void Correct(CatController cat) {
		gameController.AddEnergy();

		gameController.AddPoint(cat);

        // 全対象が無敵でなくなったら終了
        foreach (var c in catList) {
            if (c.IsTarget() && !c.IsFreeze()) return;
        }
        gameController.Success();
	}

    /// <summary>
    /// Only one hint can show at a time. The flag clears when the hint's callback runs, or on Hide.
    /// The hint goes to one cat picked at random among those whose data id matches.
    /// </summary>
    public void Hint(int catId) {
        if (hintShowing) return;
        hintShowing = true;

        // 同じカテゴリがいるかチェックする
        var targetList = new List<CatController>();
        foreach (var cat in catList) {
            if (cat.GetData().id == catId) {
                targetList.Add(cat);
            }
        }
        int rnd = UnityEngine.Random.Range(0, targetList.Count);
        targetList[rnd].ShowHint(() => {
            hintShowing = false;
        });
        
    }
}

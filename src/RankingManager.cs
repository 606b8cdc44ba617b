/*
 * Wraps Unity's Social API for leaderboards and achievements as a single kept instance. Auth
 * records whether login succeeded or failed and, on success, resends the scores that ReportScore
 * stored while logged out, keeping only the latest score per ranking type. ShowLeaderboardUI tries
 * to log in only if no earlier attempt failed, then calls the stored completion after a
 * half-second delay through Invoke by method name. Achievement progress and the achievements
 * window are skipped while logged out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

public class RankingManager : SingletonMonoBehaviour<RankingManager> {

	// ゲームセンターにログインしたか
	bool _isLogin = false;

	// 認証時のコールバック
  System.Action<bool> _completion;

  // 認証が失敗したか
  bool _isFailedAuth;

  // 処理を遅延実行させる時間
  const float InvokeDelay = 0.5f;

  /// <summary>
  /// Both events start with an empty handler, so they are non-null when passed to
  /// Social.ReportScore and Social.ReportProgress.
  /// </summary>
  public event Action<bool> ReportScoreCallBack = (bool a) => {};
  public event Action<bool> ReportProgressCallBack = (bool a) => {};

  /// <summary>
  /// Holds the latest unsent score per ranking type; a second report for the same type overwrites
  /// the first.
  /// </summary>
  readonly Dictionary<RankingConfig.RankingType, long> _scoreBuffers = new Dictionary<RankingConfig.RankingType, long>();

  // コールバック登録
	void Awake() {
    // A duplicate destroys itself before adding handlers, so the log handlers are attached only on
    // the kept instance.
    if (this != SingletonMonoBehaviour<RankingManager>.Instance) {
      Destroy(gameObject);
      return;
    }

    ReportScoreCallBack += (bool isSuccess) => {
      Debug.Log(isSuccess ? "スコア送信成功": "スコア送信失敗");
    };

    ReportProgressCallBack += (bool isSuccess) => {
      Debug.Log(isSuccess ? "進捗送信成功": "進捗送信失敗");
    };
	}

  ///<summary>
  /// ゲームセンターにログインする
  ///</summary>
  public void Auth(System.Action<bool> completion) {
    // The flags are set before buffered scores are sent, since ReportScore checks _isLogin and
    // would otherwise store them again.
    System.Action<bool> processAuthentication = (bool isSuccess) => {
      _isLogin = isSuccess;
      _isFailedAuth = !isSuccess;

      Debug.Log(isSuccess ? "ログイン成功" : "ログイン失敗");

      if (isSuccess) {
        ReportBufferedScore();
      }

      completion(isSuccess);
    };

    Social.localUser.Authenticate(processAuthentication);
  }

	///<summary>
	/// ゲームセンターにログイン(する必要があるかチェック)
	///</summary>
	bool AuthIfNeeded() {
		return _isLogin == false;
	}

  ///<summary>
  /// ゲームセンターのランキングウィンドウを表示
  ///</summary>
  public void ShowLeaderboardUI(System.Action<bool> completion) {
    // Kept in a field because Invoke can only call a parameterless method by name; a second call
    // before the delay ends replaces the target.
    _completion = completion;
    if (AuthIfNeeded()) {
      // Once a login has failed, no new attempt is made here, but the completion still fires.
      if (!_isFailedAuth) {
        Auth((bool isSuccess) => {
          if (isSuccess) {
            Social.ShowLeaderboardUI();
          }
          // コールバック関数を遅延実行させる
          Invoke("Completion", InvokeDelay);
        });
      } else {
        Debug.Log("gamecenter login failed.");
        // コールバック関数を遅延実行させる
        Invoke("Completion", InvokeDelay);
      }
      return;
    }

    Social.ShowLeaderboardUI();

    // コールバック関数を遅延実行させる
    Invoke("Completion", InvokeDelay);
    Debug.Log("ShowLeaderboardUI");
  }

  ///<summary>
  /// 登録されたコールバックを認証失敗フラグ付きで呼ぶ
  ///</summary>
  void Completion() {
    // Passes true when the last login failed, so the argument means failure, not success.
    _completion(_isFailedAuth);
  }

  ///<summary>
  /// ゲームセンターにランキングスコアを登録
  ///</summary>
  public void ReportScore(RankingConfig.RankingType rankingType, long score) {
    if (!_isLogin) {
    	_scoreBuffers[rankingType] = score;
    	return;
    }

    string leaderboardKey = RankingConfig.RANKING_KEY_DICT[rankingType];

    Debug.Log(leaderboardKey + "に" + score + "を送信");
    Social.ReportScore(score, leaderboardKey, ReportScoreCallBack);
  }

  void ReportBufferedScore() {
    if (!_isLogin) return;

    // ReportScore writes to the dictionary only when logged out, and this loop runs only when
    // logged in, so it is not changed during enumeration.
    foreach (KeyValuePair<RankingConfig.RankingType, long> entry in _scoreBuffers) {
      ReportScore(entry.Key, entry.Value);
    }
  }

  ///<summary>
  /// ゲームセンターの実績一覧を表示
  ///</summary>
  public void ShowAchievementsUI() {
    if (AuthIfNeeded()) return;
    
    Debug.Log("ShowAchievementsUI");
    Social.ShowAchievementsUI();
  }

  ///<summary>
  /// ゲームセンターに実績の進捗状況を登録
  ///</summary>
  public void ReportProgress(RankingConfig.AchievementType achievementType, float percent) {
    if (!_isLogin) return;
    string key = RankingConfig.ACHIEVEMENT_KEY_DICT[achievementType];
    Social.ReportProgress(
      key,
      percent,
      ReportProgressCallBack
    );
  }
}

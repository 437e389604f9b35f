/*
 * Base class for enemy status panels. It shows the element icon, remaining-turn digits, buff and
 * state text, and quest marks, and fades the panel in and out, while subclasses supply HpUp,
 * HpDown and SetHp. Setting GuardianInfo activates the panel and then calls the SetGuardian hook.
 * When a mark is added or the panel fades in, the quest mark parent moves under this panel's
 * parent. FadeOut and OnDestroy move it back under this panel.
 */
#region
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;
using UniRx;
using Datapool.Staticdata;
using System;
using Codex.Utilities;
using Unity.Linq;
#endregion

namespace Codex
{
  public abstract class EnemyBaseUIController : Object2D
  {
    [SerializeField, ReadOnly]
    EnemyGuardian_Net enemyguardian = null;

    public EnemyGuardian_Net GuardianInfo
    {
      get
      {
        return enemyguardian;
      }
      set
      {
        enemyguardian = value;
        gameObject.name = enemyguardian.index + "UI";
        element.sprite = CodexUtil.ElementSprite(enemyguardian.element);
        gameObject.SetActive (true);
        // SetGuardian runs last, after the panel is active and named, so overrides can read
        // GuardianInfo.
        SetGuardian(enemyguardian);
      }
    }
    public bool IsDeadView { get { return isDeadView; } }

    [SerializeField]
    protected BuffIconController buffIconController;

    [SerializeField]
    protected GameObject questMarkParent;
    [SerializeField]
    protected GameObject questMarkRes;

    [SerializeField]
    GameObject buffTextRes;

    [SerializeField]
    private Image element;

    [SerializeField]
    private HorizontalLayoutGroup remainBase;

    [SerializeField]
    private Image remainTurn;

    [SerializeField]
    private Image[] remainTurnNum;

    [SerializeField]
    private int currentNext;

    [SerializeField]
    private bool isDeadView;

    [ButtonAttribute("method", "viewName")]
    public int viewName;

    public int a;

    public abstract void HpUp(int before, int after);

    public abstract void HpDown(int before, int after, int damage);

    public abstract void SetHp(int after, int part);
    protected override void Awake()
    {
      base.Awake();

      // Outside the JP app, the turn label takes the sibling slot of the digits' parent, and the
      // layout drops its negative spacing in favour of a left padding.
      if (!ApplicationManager.IsJpApp)
      {
        var turnNumIndex = remainTurnNum[0].rectTransform.parent.GetComponent<RectTransform>().GetSiblingIndex();
        remainTurn.rectTransform.SetSiblingIndex(turnNumIndex);

        remainBase.spacing = 0.0f;
        remainBase.padding.left = 45;
      }
      else
        remainBase.spacing = -33.47f;

      // The turn display starts hidden with a transparent label. Because currentNext starts at 0,
      // the first Next call also runs the fade-in sequence.
      remainBase.SetActive(false);
      remainTurn.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    }


    public BuffIconController BuffController()
    {
      return buffIconController;
    }

    public void BuffDebuff(Ability abi)
    {
      if (abi == null)
        return;
      
      // One ability can create both a buff/debuff text and an abnormality text, and its icon is
      // added in either case.
      if (abi.IsBuffDebuff())
      {
        var buffObj = gameObject.Add(buffTextRes);
        var buffTex = buffObj.GetComponent<Image> ();
        buffTex.sprite = abi.BuffTextSprite();
      }

      //状態異常関連
      if (abi.proc != 0)
      {
        var buffObj = gameObject.Add(buffTextRes);
        var buffTex = buffObj.GetComponent<Image> ();
        buffTex.sprite = abi.AbnormalityTextSprite();
      }

      buffIconController.AddIcon(abi);
    }

    public void AbilityResistedEffect(int param_id){

      var statusObj = gameObject.Add(buffTextRes);

      var parentObj = gameObject.Parent();
      // The text is moved to this panel's parent with its world position kept and placed last, so
      // it draws after the sibling panels.
      statusObj.transform.SetParent(parentObj.transform, true);
      statusObj.transform.SetAsLastSibling();

      var buffTex = statusObj.GetComponent<Image> ();

      //レジストエフェクトのみ特殊対応なので
      if (param_id != 0 && param_id != -1) {
        // For param_id 0 or -1, the prefab's own sprite is left as is.
        buffTex.sprite = SpriteLoader.loadSprite ("battle_state_moji" + param_id);
      }

    }


    protected virtual void SetGuardian(EnemyGuardian_Net guardian) { }
    public void method()
    {
      Next(a);
    }

    public void Next(int next)
    {
      remainBase.SetActive(true);

      remainTurnNum[0].color = Color.white;
      remainTurn.color = Color.white;

      // Only the last two digits are shown: 23 gives 2 and 3, and 123 also gives 2 and 3, because
      // the tens digit is taken modulo 10.
      if (next >= 10)
      {
        var someplace = next % 10;
        var itempplace = next / 10;
        var nextplace = itempplace % 10;
        remainTurnNum[0].sprite = CodexUtil.TurnSprite(nextplace);
        remainTurnNum[0].SetNativeSize();

        remainTurnNum[1].enabled = true;
        remainTurnNum[1].sprite = CodexUtil.TurnSprite(someplace);
        remainTurnNum[1].SetNativeSize();
      }
      else
      {
        remainTurnNum[0].sprite = CodexUtil.TurnSprite(next);
        remainTurnNum[0].SetNativeSize();
        remainTurnNum[1].enabled = false;

        // Values 0 and 1 tint both the digit and the label red.
        if (next < 2)
        {
          remainTurnNum[0].color = new Color32(255, 97, 97, 255);
          remainTurn.color = new Color32(255, 97, 97, 255);
        }
        else
        {
          remainTurnNum[0].color = Color.white;
          remainTurn.color = Color.white;
        }
      }

      // A count of 0 fades the whole display out after 0.5 seconds. The next call after that sees
      // currentNext as 0 and fades it back in.
      if (next == 0)
      {
        var sequences = DOTween.Sequence();
        sequences.SetDelay(0.5f);
        sequences.Append(remainTurn.DOFade(0, 0.5f));
        sequences.Join(remainTurnNum[0].DOFade(0, 0.5f));
        sequences.Join(remainTurnNum[1].DOFade(0, 0.5f));
      }

      if (currentNext == 0)
      {
        var sequences = DOTween.Sequence();
        sequences.Append(remainTurn.DOFade(1, 0.5f));
        sequences.Join(remainTurnNum[0].DOFade(1, 0.5f));
        sequences.Join(remainTurnNum[1].DOFade(1, 0.5f));
      }

      currentNext = next;
    }

    public virtual void FadeAndDestroyUI()
    {
      isDeadView = true;
    }

    public virtual void CreateEnemyName() { }

    public virtual void ShowEnemyName(){}
    public virtual void HideEnemyName(){}

    public void ResetIcon(int[] buffs)
    {
      buffIconController.RemoveAll();
      foreach (var id in buffs)
        buffIconController.AddIcon(DATAPOOL.ROOT.Ability.findById(id));
    }

    public void DelayShotAnimation()
    {
      var value = LeanTween.scale(remainTurn.rectTransform, new Vector2(1.2f, 1.2f), 0.1f);
      // The label pops to 1.2 scale in 0.1 seconds and snaps back 0.5 seconds after the pop ends;
      // the subscription is disposed with this object.
      value.OnCompleteAsync().Delay(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
      {
        remainTurn.rectTransform.localScale = new Vector2(1, 1);
      }).AddTo(gameObject);
    }


    public void FadeOut()
    {
      //エネミーUIが既に消えている際FadeOutを呼ばないように
      //消滅エフェクトでないのに消える、という不具合修正時に追加した
      if (this == null)
      {
        return;
      }
      
      // Returns the quest mark parent under this panel, undoing the move made by FadeIn and
      // AddQuestTargetMark.
      questMarkParent.transform.SetParent(rect, true);

      var flexible = LeanTween.value(gameObject, 1, 0, 0.1f).setEase(LeanTweenType.easeInQuad);
      flexible.setOnUpdate((float value) =>
      {
        canvasGroup.alpha = value;
      });
    }

    public void FadeIn()
    {
      var questRect = questMarkParent.GetComponent<RectTransform>();
      var parentRect = gameObject.Parent().GetComponent<RectTransform>();
      // The mark parent leaves this panel for the panel's parent and keeps its world position;
      // FadeOut and OnDestroy move it back.
      questRect.SetParent(parentRect, true);

      var markParentObj = gameObject.Parent();
      markParentObj.MoveToLast(questMarkParent);

      var flexible = LeanTween.value(gameObject, 0, 1, 0.1f).setEase(LeanTweenType.easeInQuad);
      flexible.setOnUpdate((float value) =>
      {
        canvasGroup.alpha = value;
      });
    }

    public void AddQuestTargetMark()
    {
      CodexUtil.WLog ("addquestTargetMark!!!!!");
      questMarkParent.Add(questMarkRes);
      var questRect = questMarkParent.GetComponent<RectTransform>();
      var parentRect = gameObject.Parent().GetComponent<RectTransform>();
      questRect.SetParent(parentRect, true);

      var markParentObj = gameObject.Parent();
      markParentObj.MoveToLast(questMarkParent);
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();

      // After FadeIn or AddQuestTargetMark the mark parent may sit under the parent panel, so it
      // is pulled back here before it is destroyed.
      questMarkParent.transform.SetParent(rect, true);
      questMarkParent.Destroy(false);
    }
  }
}

/*
 * Builds a floating damage number for one battle timeline entry, plus sprite labels for chain,
 * compatibility, critical and avoid results. Each CreateDamageText overload takes compatibility
 * from the ability against the target and sets the labels and font material through
 * CreateStateText. It then animates the number with SetDamage and schedules its own destruction.
 * Both SetDamage paths finish their fade 1.4 seconds after the start, which matches the destroy
 * delay used when the hit lands.
 */
#region
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Codex.Operation;
using Unity.Linq;
using Datapool.Staticdata;
using TMPro;
#endregion

namespace Codex
{
  public class DamageTextController : Object2D
  {
    [SerializeField]
    private TextMeshProUGUI mText;

    [SerializeField]
    private GameObject TextLayer;

    [SerializeField]
    private GameObject stateTextRes;

    [SerializeField]
    private Material resistTextMat;

    [SerializeField]
    private Material weakTextMat;

    [SerializeField]
    private Material criticalTextMat;

    protected override void Awake()
    {
      mText = GetComponent<TextMeshProUGUI>();
      TextLayer = gameObject.Child("TextLayer");

    }

    public void CreateDamageText(cdx.battle.v20150427.CDXTimeLine t, EnemyGuardian_Net enemy)
    {
      var ability = CDXTimelineUtil.SD_Ability(t);

      var compatibility = ability.Compatibility(enemy.SD_Guardian);

      // Only the enemy overload moves the text to the head position of t.who; the player overload
      // keeps the prefab's position.
      var pos = Battle2DController.GetScreenPosition(t.who, NullPartsType.Head);
      rect.anchoredPosition = pos;

      CreateStateText(t, compatibility);

      //ダメージテキスト
      SetDamage(CDXTimelineUtil.Damage(t), t.who, compatibility);

      // On an avoid only the state label stays visible, and the object is kept for 3 seconds
      // instead of 1.4.
      if (CDXTimelineUtil.IsAvoid(t))
      {
        mText.enabled = false;
        Destroy(gameObject, 3.0f);
      }
      else
      {
        Destroy(gameObject, 1.4f);
      }
    }

    public void CreateDamageText(cdx.battle.v20150427.CDXTimeLine t, PlayerGuardian_Net player)
    {
      var ability = CDXTimelineUtil.SD_Ability(t);

      var compatibility = ability.Compatibility(player.SD_Guardian);

      CreateStateText(t, compatibility);

      SetDamage(CDXTimelineUtil.Damage(t), t.who, compatibility);

      if (CDXTimelineUtil.IsAvoid(t))
      {
        mText.enabled = false;
        Destroy(gameObject, 3.0f);
      }
      else 
      {
        Destroy(gameObject, 1.4f);
      }
    }

    private void CreateStateText(cdx.battle.v20150427.CDXTimeLine t, int compatibility){
      // SetDamage overwrites this text, either at once or at its first tween update.
      mText.text = t.what.ToString();

      // An avoid skips the chain and compatibility labels, but the critical check below still
      // runs. Critical sets its material last, so it wins over resist or weak.
      if (CDXTimelineUtil.IsAvoid(t))
      {
        CreateAlphaText(6).GetComponent<StateTextController>().Fade();
      }
      else
      {
        //チェイン判定
        if (CDXTimelineUtil.IsChain(t))
        {
          CreateAlphaText(1).GetComponent<StateTextController>().Fade();
        }
        //属性相性判定
        if (compatibility == 3)
        {
          CreateAlphaText(4).GetComponent<StateTextController>().Fade();
          mText.fontSharedMaterial = resistTextMat;
        }
        else if (compatibility == 1)
        {
          CreateAlphaText(3).GetComponent<StateTextController>().Fade();
          mText.fontSharedMaterial = weakTextMat;
        }
      }

      //クリティカル判定
      if (CDXTimelineUtil.IsCritical(t))
      {
        mText.fontSharedMaterial = criticalTextMat;
        CreateAlphaText(2).GetComponent<StateTextController>().Fade();
      }

    }

    public void SetDamage(int damage, int who, int compatibility)
    {
      // Counts up from half the damage using integer division; for example, 250 shows 125 rising
      // to 250 over 0.4 seconds, then rises 100 units and fades between 0.9 and 1.4 seconds.
      if (damage >= 10)
      {
        //問答無用で動きはこちら
        var tween = LeanTween.value(gameObject, damage / 2, damage, 0.4f)
          .setEase(LeanTweenType.easeInBack);
        tween.setOnUpdate((float value) =>
        {
          mText.text = ((int)value).ToString();
        });
        tween.onComplete = () =>
        {
          mText.text = damage.ToString();
          // When compatibility is 3 the number stays in place and only fades.
          if (compatibility != 3)
          {
            LeanTween.move(rect, new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y + 100), 1f);
          }
          var fadeTween = LeanTween.value(gameObject, 1, 0, 0.5f)
            .setDelay(0.5f)
            .setEase(LeanTweenType.easeInBack);
          fadeTween.setOnUpdate((value) =>
          {
            var itempcolor = mText.color;
            itempcolor.a = value;
            mText.color = itempcolor;
          });
        };
      }
      else
      {
        mText.text = damage.ToString();
        if (compatibility != 3)
        {
          // The delays of 0.4 and 0.9 keep this path on the same timeline as the counting one,
          // minus the count-up.
          LeanTween.move(rect, new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y + 100), 1f).setDelay(0.4f);
        }
        var tween = LeanTween.value(gameObject, 1, 0, 0.5f)
          .setDelay(0.9f)
          .setEase(LeanTweenType.easeInBack);
        tween.setOnUpdate((float value) =>
        {
          var itempcolor = mText.color;
          itempcolor.a = value;
          mText.color = itempcolor;
        });
      }
    }

    GameObject CreateAlphaText(int number)
    {
      var text = TextLayer.Add(stateTextRes).GetComponent<Image>();
      text.sprite = SpriteLoader.loadSprite("battle_damage_moji" + number.ToString());
      return text.gameObject;
    }
  }
}

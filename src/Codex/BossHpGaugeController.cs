/*
 * Shows one segment of a boss HP display with two sliders. In SetDamage, hpForBar jumps to the new
 * ratio while hpRedBar tweens after it over one second. Initialize must run first, since it sets
 * maxHp and currentHp and picks the bar sprite. SetDamage hands any damage left past zero to its
 * callback, so the caller can carry it to the next segment.
 */
#region
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Codex.Utilities;
#endregion

namespace Codex
{
  public class BossHpGaugeController : MonoBehaviour
  {
    public bool IsBoss { get; set; }

    [SerializeField]
    private Slider hpRedBar;

    [SerializeField]
    private Slider hpForBar;

    public float maxHp = 1;
    public float currentHp = -1;
    public int gaugeIndex = -1;

    public Action OnDead;

    Sprite[] hpBarSprites;

    void Awake()
    {
      // Initialize indexes this array by barIndex, so barIndex must be 0 to 3.
      hpBarSprites = new Sprite[4]
      {
        SpriteLoader.loadSprite("battle_boss_hp4"),
        SpriteLoader.loadSprite("battle_boss_hp3"),
        SpriteLoader.loadSprite("battle_boss_hp2"),
        SpriteLoader.loadSprite("battle_boss_hp1")
      };
    }

    IEnumerator Start()
    {
      yield break;
    }

    public IEnumerator FillGauge()
    {
      hpRedBar.value = 0.0f;
      hpForBar.value = 0.0f;
      var tween = LeanTween.value(gameObject, 0.1f, 1.0f, 0.6f)
        .setOnUpdate((value) =>
        {
          hpRedBar.value = value;
          hpForBar.value = value;
        });
      // Waits for the 0.6 second tween to finish, so a caller that yields on FillGauge fills its
      // gauges one after another.
      yield return tween.OnCompleteAsync().StartAsCoroutine();
      yield break;
    }

    public void Initialize(int maxhp, int currenthp, int barIndex)
    {
      maxHp = maxhp;
      currentHp = currenthp;
      gaugeIndex = barIndex;

      var barImage = hpForBar.GetComponent<Image>();
      barImage.sprite = hpBarSprites [barIndex];
    }

    public void SetAfter(int afterValue)
    {
      // Cancels the tweens on this object and those SetDamage and SetHeal start on hpRedBar's
      // object, so none overwrites the value set here.
      LeanTween.cancel(gameObject);
      LeanTween.cancel(hpRedBar.gameObject);

      currentHp = afterValue;
      hpForBar.value = currentHp / maxHp;
      hpRedBar.value = currentHp / maxHp;
    }

    public void SetDamage(float damage, Action<int> onComplete = null)
    {
      float beforeHp = currentHp;
      // Damage is added, so it arrives as a negative number, and remainDamage keeps the unclamped
      // sum; for example, currentHp 100 and damage -150 give -50, so the bar drops to 0 and -50 is
      // passed on.
      float afterHp = currentHp + damage;
      float remainDamage = afterHp;

      if (afterHp < 0)
        afterHp = 0;

      float beforeValue = beforeHp / maxHp;
      float afterValue = afterHp / maxHp;

      if (afterValue < 0)
        afterValue = 0;

      hpForBar.value = afterValue;
      currentHp = afterHp;
      LeanTween.value(hpRedBar.gameObject, beforeValue, afterValue, 1f)
        .setOnUpdate((value) =>
        {
          if (value < 0.3f)
          {
            // hpRedBar.value still holds the previous frame's value here, so the color flips only
            // on the frame the tween crosses 0.3: red going down, white going up.
            if (hpRedBar.value >= 0.3f)
              hpRedBar.GetComponent<Image>().color = Color.red;
          }
          else
          {
            if (hpRedBar.value < 0.3f)
              hpRedBar.GetComponent<Image>().color = Color.white;
          }

          hpRedBar.value = value;
        })
        .setOnComplete((_) =>
        {
          if (onComplete != null)
          {
            if (remainDamage < 0)
            {
              onComplete((int)remainDamage);
            }
          }
        });
    }

    public void SetHeal(float beforeHp, float afterHp)
    {
      if (afterHp < 0)
        afterHp = 0;

      float beforeValue = beforeHp / maxHp;
      float afterValue = afterHp / maxHp;

      if (afterValue < 0)
        afterValue = 0;
      
      // Here both bars start from beforeHp and rise together with the tween.
      hpForBar.value = beforeValue;
      currentHp = afterHp;
      LeanTween.value(hpRedBar.gameObject, beforeValue, afterValue, 1f)
        .setOnUpdate((value) =>
        {
          if (value >= 0.3f)
            hpRedBar.GetComponent<Image>().color = Color.white;
          hpForBar.value = value;
          hpRedBar.value = value;
        });
    }
  }
}

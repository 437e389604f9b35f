/*
 * Builds one BossHpGaugeController per boss HP segment under enemyHpGauge and routes hits, heals
 * and direct HP sets to those gauges. BossHps must run before the other methods, since only it
 * fills controllers. Damage goes to the first gauge with HP left, and any overflow recurses into
 * the next gauge through the SetDamage callback.
 */
#region
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Unity.Linq;
using Codex.Utilities;
using Codex.Operation;
using DG.Tweening;
#endregion

namespace Codex
{
  public class BossUIController : EnemyBaseUIController
  {
    [SerializeField]
    private int[] bossHps;

    [SerializeField]
    private GameObject bossHpGaugeRes;

    [SerializeField]
    private GameObject enemyHpGauge;


    List<BossHpGaugeController> controllers = new List<BossHpGaugeController>();

    public void BossHps(int[] hps)
    {
      bossHps = hps;
      controllers.Clear();
      enemyHpGauge.Children().Destroy(true);

      // Gauges are created from the last HP value to the first, and each is inserted at the front,
      // so controllers ends up in the same order as hps while gaugeIndex counts down; with three
      // values, hps[0] gets gaugeIndex 2.
      var reverse = hps.Reverse().ToArray();
      for (int i = 0; i < reverse.Length; i++)
      {
        var createObj = enemyHpGauge.Add(bossHpGaugeRes);
        var controller = createObj.GetComponent<BossHpGaugeController>();
        controller.Initialize(reverse[i], reverse[i], i);
        controllers.Insert(0, controller);
      }
    }

    public void FillHpbarAnimation()
    {
      Observable.FromCoroutine<Unit>((observer, cancel) => FillSlider(observer, cancel))
        .Subscribe(_ =>
        {
          if (GuardianInfo.isQuest)
          {
            AddQuestTargetMark();
          }
        })
        .AddTo(gameObject);
    }

    public IEnumerator FillSlider(IObserver<Unit> observer, CancellationToken cancelToken)
    {
      // Reversed, the loop fills the gauges in creation order, gaugeIndex 0 first, and
      // cancellation is checked only between gauges.
      var reverse = controllers.AsEnumerable().Reverse();
      foreach (var item in reverse)
      {
        yield return StartCoroutine(item.FillGauge());

        if (cancelToken.IsCancellationRequested)
          yield break;
      }
      observer.OnNext(Unit.Default);
      observer.OnCompleted();
    }

    public override void HpDown(int before, int after, int damage)
    {
      if (controllers.Any(x => x.currentHp > 0))
      {
        var targetController = controllers.First(x => x.currentHp > 0);
        targetController.SetDamage(damage, (remainDamage) =>
        {
          HpDown(before, after, remainDamage);
        });
      }
    }

    public override void HpUp(int before, int after)
    {
      var targetController = controllers.First(x => x.currentHp > 0);
      targetController.SetHeal(before, after);
    }

    public override void SetHp(int after, int part)
    {
      // Converts part to a gaugeIndex; with three gauges, part 1 becomes 2, which is hps[0]'s
      // gauge. Gauges with a higher index are emptied and those with a lower index are refilled.
      part = bossHps.Length - part;
      foreach (var b in controllers)
      {
        if (b.gaugeIndex > part)
        {
          b.SetAfter(0);
        }
        else if (b.gaugeIndex == part)
        {
          b.SetAfter(after);
        }
        else
        {
          b.SetAfter((int)b.maxHp);
        }
      }
    }
  }
}

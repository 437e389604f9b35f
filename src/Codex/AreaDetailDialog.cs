/*
 * Shows the guardians that appear in an area as a list of cells. The area comes in through
 * Argument, and StageUtil.GetAppearEnemys turns it into a pair of icon types and guardians.
 * Thumbnails for those guardian IDs are loaded and awaited before CreateListView builds the cells.
 * The close button then closes the dialog through ScreenManager.
 */
using System.Linq;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using Codex.Api;

namespace Codex
{
    public class AreaDetailDialog : ScreenBase
    {
        [SerializeField]
        private Button CloseButton;
        [SerializeField]
        private GameObject Container;
        [SerializeField]
        private GameObject resGuardianCell;

        protected override System.Collections.IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
            var areaData = Argument as Datapool.Staticdata.Arealist;
            var result = StageUtil.GetAppearEnemys(areaData);
            var iconType = result.Item1;
            var guardians = result.Item2;

            yield return Observable.StartAsCoroutine<Unit>(ThumbnailSpriteBatchLoader.LoadGuardianThumbnailSprite(guardians.Select(x => x.ID).ToArray(), GuardianThumnailType.Icon, this));

            CreateListView(guardians, iconType);

            // AddTo ties the subscription to this GameObject, so it is disposed when the dialog
            // object is destroyed.
            CloseButton.OnClickAsObservable().Subscribe(_ => SingletonBase<ScreenManager>.Instance.CloseDialog()).AddTo(base.gameObject);
        }
        protected override void InitializeScreen()
        {
            base.InitializeScreen();


        }

        public override System.Collections.IEnumerator InitialRequestData()
        {
            // Nothing is requested; the data comes from Argument and the static area list.
            yield break;
        }

        /// <summary>
        /// ガーディアンのリストを作る
        /// </summary>
        /// <param name="guardians"></param>
        /// <param name="iconType"></param>
        private void CreateListView(Datapool.Staticdata.Player_guardian[] guardians, int[] iconType)
        {
            foreach (var cell in guardians.Indexed())
            {
                var control = Container.Add(resGuardianCell).GetComponent<GuardianCellController>();
                control.SetPlayerGuardian(cell.Element);
                // iconType is read at the same index as the guardian, so it must be at least as
                // long as guardians; the third guardian (Index 2) takes iconType[2].
                control.SetQuestIcon(iconType[cell.Index]);
            }
        }
    }
}

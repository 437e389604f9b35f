/*
 * Debug panel that lists SpriteLoader's sprite cache as cells, in an order picked from a dropdown.
 * isEnable shows or hides the panel and rebuilds the list whenever it turns on; the Reload button
 * rebuilds it and the log button writes the sorted entries to a log. A sort change only takes
 * effect on the next rebuild or log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Codex
{
    public class SpriteLoaderView : SingletonBase<SpriteLoaderView>
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private Button OutputLogButton;

        [SerializeField] private Button ReloadButton;
        [SerializeField] private CanvasGroup cGroup;
        [SerializeField] private GameObject Container;
        [SerializeField] private GameObject Template;

        [SerializeField] private CustomDropDown sortTypeDD;
        [SerializeField] private Text InfoNumText;
        /// <summary>
        /// Declaration order matters: the dropdown options are built from it and
        /// SortTypeOnValueChanged maps the selected index back through it.
        /// </summary>
        enum SORT_TYPE
        {
            Oridinal,
            TpsheetName,
            TpsheetNameDes,
            SpriteName,
            SpriteNameDes,
            LoadCount,
            LoadCountDes,
        }

        private SORT_TYPE type = SORT_TYPE.Oridinal;
        public BoolReactiveProperty isEnable = new BoolReactiveProperty(false);
        void Start()
        {
            // Making the panel visible rebuilds the list. Close hides it and clears isEnable, so
            // setting it again reopens the panel.
            isEnable.Subscribe(value =>
            {
                cGroup.alpha = value ? 1 : 0;
                cGroup.interactable = value;
                cGroup.blocksRaycasts = value;
                if (value)
                {
                    CreateView();
                }
            }).AddTo(gameObject);

            closeButton.OnClickAsObservable().Subscribe(_ =>
             {
                 isEnable.Value = false;
             }).AddTo(gameObject);

            // Writes the cache in the current sort order; CovertString sorts again itself rather
            // than using the list passed in.
            OutputLogButton.OnClickAsObservable().Subscribe(_ =>
            {
                CodexUtil.OutputLog("cachedSpriteInfo.log", CovertString(SortList()));
            }).AddTo(gameObject);

            ReloadButton.OnClickAsObservable().Subscribe(_ =>
            {
                CreateView();
            }).AddTo(gameObject);

            sortTypeDD.ClearOptions();
            var list = new List<string>();
            // Enum.GetValues returns the members in value order, which matches the indices
            // SortTypeOnValueChanged reads.
            foreach (var item in Enum.GetValues(typeof(SORT_TYPE)))
            {
                list.Add(item.ToString());
                CodexUtil.DLog(string.Format("{0}",item.ToString()));
            }

            sortTypeDD.AddOptions(list);
        }

        private void CreateView()
        {
            // Old cells are destroyed first so a rebuild does not append to the previous list.
            Container.Children().Destroy();

            foreach (var item in SortList())
            {
                // Template is cloned and activated for each entry, so it can stay inactive in the
                // scene.
                var cell = Container.Add(Template).GetComponent<SpriteInfoCell>();
                cell.gameObject.SetActive(true);
                cell.SetParam(item);
            }
        }

        SpriteInfo[] SortList()
        {
            // Reads the cache live; a sheet loaded or freed after a rebuild shows only on the next
            // one.
            var list = SpriteLoader.CachedSpriteInfo.Values;

            var tpsheetLists = list.Select(x => x.tpsheet).Distinct();
            // Updated on every call, so logging also refreshes the cache and sheet counts shown.
            InfoNumText.text = "【キャッシュ数】：" + list.Count + "【Tpsheet種類】" + tpsheetLists.Count();

            // Oridinal keeps the dictionary's own order; any other value falls back to that too.
            switch (type)
            {
                case SORT_TYPE.Oridinal:
                    return list.ToArray();
                case SORT_TYPE.TpsheetName:
                    return list.OrderBy(x => x.tpsheet).ToArray();
                case SORT_TYPE.TpsheetNameDes:
                    return list.OrderByDescending(x => x.tpsheet).ToArray();
                case SORT_TYPE.SpriteName:
                    return list.OrderBy(x => x.SpriteImage.name).ToArray();
                case SORT_TYPE.SpriteNameDes:
                    return list.OrderByDescending(x => x.SpriteImage.name).ToArray();
                case SORT_TYPE.LoadCount:
                    return list.OrderBy(x => x.LoadCount).ToArray();
                case SORT_TYPE.LoadCountDes:
                    return list.OrderByDescending(x => x.LoadCount).ToArray();
                default:
                    break;
            }

            return list.ToArray();
        }

        private string[] CovertString(SpriteInfo[] infos)
        {
            string[] texts = SortList().Select(x => string.Format("【{0}】【{1}】【{2}】", x.tpsheet, x.SpriteImage.name,x.LoadCount)).ToArray();

            return texts;
        }

        /// <summary>
        /// Only stores the new order; the list is re-sorted on the next Reload, reopen or log.
        /// </summary>
        public void SortTypeOnValueChanged(int index)
        {
            type = ((SORT_TYPE)Enum.GetValues(typeof(SORT_TYPE)).GetValue(index));
            CodexUtil.DLog(string.Format("SORT_TYPE:{0}", type));
        }
    }
}

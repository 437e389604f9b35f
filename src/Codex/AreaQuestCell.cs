/*
 * Holds Text references named Title, TargetName, CurrentNum and MaxNum; Start ends at once and
 * fills none of them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class AreaQuestCell : Object2D
    {
        [SerializeField]
        private Text Title;
        [SerializeField]
        private Text TargetName;
        [SerializeField]
        private Text CurrentNum;
        [SerializeField]
        private Text MaxNum;

        protected override System.Collections.IEnumerator Start()
        {
            yield break;
        }
    }
}

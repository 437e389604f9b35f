using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    /// <summary>
    /// Tutorial guide. This fragment holds no tutorial, so none is ever running: NextShow has no
    /// step to show, and ForceDisable and BackGroundActive only hide or show the guide's background.
    /// </summary>
    public class TutorialController : SingletonBase<TutorialController>
    {
        [SerializeField]
        private GameObject backGround;

        public void NextShow(bool isDialog = false)
        {
        }

        public void ForceDisable()
        {
            BackGroundActive(false);
        }

        public void BackGroundActive(bool active)
        {
            if (backGround != null)
            {
                backGround.SetActive(active);
            }
        }
    }

    /// <summary>Debug overlay; shows the number of memory warnings received.</summary>
    public class DebugInfo : SingletonBase<DebugInfo>
    {
        [SerializeField]
        private Text warningCountText;

        public int WarningCount { get; private set; }

        public void SetWarningCount(int count)
        {
            WarningCount = count;
            if (warningCountText != null)
            {
                warningCountText.text = count.ToString();
            }
        }
    }

    public static class ScreenResolutionSetting
    {
        /// <summary>The device's screen size in pixels.</summary>
        public static Vector2 NativeResolution
        {
            get { return new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height); }
        }
    }

    public enum FlickDirection
    {
        FLICK_LEFT,
        FLICK_RIGHT,
    }
}

/*
 * Shows a live status line: an Rx timer fires at once and then every second, and each tick writes
 * the current clock time to TimeText and the network reachability to InterNetText. The
 * subscription is tied to the GameObject, so the updates stop when that object is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Codex
{
    public class GetDeviceInfo : MonoBehaviour
    {
        [SerializeField]
        private Text InterNetText;

        [SerializeField]
        private Text TimeText;

        private DateTime dateTime;

        void Start()
        {
            Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1))
                .Subscribe(_ =>
                {
                    GetTime();
                    GetInternetReachability();
                })
                .AddTo(gameObject);
        }

        // 通信状態を表示
        void GetInternetReachability()
        {
            // No connection shows a red ×, while carrier data and local network show white labels.
            switch (Application.internetReachability)
            {
                case NetworkReachability.NotReachable:
                    InterNetText.text = "×".Color(Color.red);
                    break;
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    InterNetText.text = "3G/4G".Color(Color.white);
                    break;
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    InterNetText.text = "Wi-Fi".Color(Color.white);
                    break;
            }
        }

        // 現在時刻を表示
        void GetTime()
        {
            dateTime = DateTime.Now;
            // Hours are not padded but minutes are, so 9:05 shows as "9:05" and 14:30 as "14:30".
            TimeText.text = dateTime.Hour.ToString() + ":" + dateTime.Minute.ToString().PadLeft(2, '0');
        }
    }
}

/*
 * Holds process-wide endpoint strings for the game as public, writable statics. The server,
 * bridge, store and review URLs start empty, while the terms, policy and account-bridge addresses
 * have fixed defaults. The detail-page paths append a language folder that is chosen on each read
 * from ApplicationManager.IsJpApp.
 */
namespace Codex
{
    /// <summary>
    /// JSON-RPC-Pプロトコルにおけるマスタデータ取得API説明クラス
    /// </summary>
    public class DatapoolApi
    {
        /// <summary>
        /// ゲームサーバURL。
        /// </summary>
        private static string GameServerUrl = string.Empty;

        /// <summary>
        /// Plain wrapper over a private field with no validation; any string, including an empty
        /// one, is stored.
        /// </summary>
        public static string GAME_SERVER_URL
        {
            get
            {
                return GameServerUrl;
            }
            set
            {
                GameServerUrl = value;
            }
        }
        /// <summary>
        /// ブリッジURL。
        /// </summary>
        public static string DALTALOR_BRIDGE_URL = string.Empty;


        /// <summary>
        /// Google Play URL。
        /// </summary>
        public static string GOOGLE_PLAY_URL = string.Empty;

        /// <summary>
        /// Apple App Store URL。
        /// </summary>
        public static string APP_STORE_URL = string.Empty;

        /// <summary>
        /// Review page addresses for each store; they stay empty until assigned.
        /// </summary>
        public static string GOOGLE_PLAY_REVIEW_URL = string.Empty;

        public static string APP_STORE_REVIEW_URL = string.Empty;


        /// <summary>
        /// ブリッジWebサイトURL。
        /// </summary>
        public static string DALTALOR_BRIDGE_WEBSITE_URL = string.Empty;

        /// <summary>
        /// 利用規約URL。
        /// </summary>
        public static string DALTALOR_TERMS = "http://static.game-service.example/html/kiyaku/cdx_kiyaku.htm";

        /// <summary>
        /// プライバシーポリシーURL。
        /// </summary>
        public static string DALTALOR_POLICIES = "http://www.publisher.example/privacy/";

        /// <summary>
        /// 引継ぎサイト
        /// </summary>
        public static string DALTALOR_BRIDGE_INHERITING_URL = "https://psg.account-bridge.example/ntv/102/update/top?UUID={0}&type={1}";

        /// <summary>
        /// バックアップサイト
        /// </summary>
        public static string DALTALOR_BRIDGE_BACKUP_URL = "https://psg.account-bridge.example/ntv/102/reg/top?UUID={0}&type={1}";
        /// <summary>
        /// ガチャ詳細画面遷移先
        /// </summary>

        public static string GACHA_DETAIL_URL { get { return "gachadetail/" + JPEN_URL_PATH; } }

        /// <summary>
        /// ランキング詳細画面遷移先
        /// </summary>
        public static string RANKING_DETAIL_URL { get { return "rankingdetail/" + JPEN_URL_PATH; } }

        /// <summary>
        /// クエスト詳細画面遷移先
        /// </summary>
        public static string EVENT_DETAIL_URL { get { return "eventdetail/" + JPEN_URL_PATH; } }

        /// <summary>
        /// The backing field is declared below, but static initializers run before any access, so
        /// the getter returns an empty string until a value is set.
        /// </summary>
        public static string APP_GAME_SERVER_URL
        {
            get
            {
                return AppGameServerUrl;
            }
            set
            {
                AppGameServerUrl = value;
            }
        }

        private static string AppGameServerUrl = string.Empty;

        /// <summary>
        /// Evaluated on every access, so GACHA_DETAIL_URL reads gachadetail/jp/ in the JP app and
        /// gachadetail/en/ otherwise.
        /// </summary>
        private static string JPEN_URL_PATH { get { return ApplicationManager.IsJpApp ? "jp/" : "en/"; } }


    }
}

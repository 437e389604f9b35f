/*
 * Fluent helpers for uGUI: most setters change one property and return the same instance, so calls
 * chain, as in rect.SetAnchoredPosX(10).SetScale(2, 2). Besides setters there is sprite creation
 * from a texture, a null-tolerant SetActive, button click streams, and badge helpers that find,
 * create or destroy a child GameObject by name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UniRx;
using Unity.Linq;
using System.Linq;

namespace Codex
{
    public static class uGUIExtensions
    {
        /// <summary>
        /// Alphaを設定する
        /// </summary>
        public static T SetAlpha<T>(this T self, float alpha) where T : Graphic
        {
            // Color is a struct returned by value, so it is copied, changed and assigned back;
            // assigning self.color.a directly would not compile.
            var color = self.color;
            color.a = alpha;
            self.color = color;
            return self;
        }
        /// <summary>
        /// Colorを設定する
        /// </summary>
        public static T SetColor<T>(this T self, Color color) where T : Graphic
        {
            self.color = color;
            return self;
        }
        public static T SetColor<T> (this T self, int r, int g, int b) where T : Graphic
        {
            // Channels given as 0 to 255 are scaled to 0 to 1 with alpha left at 1, so (255, 128,
            // 0) becomes about (1, 0.502, 0, 1); values are not clamped.
            return self.SetColor (new Color (r / 255f, g / 255f, b / 255f));
        }

        /// <summary>
        /// X座標を設定する
        /// </summary>
        public static RectTransform SetAnchoredPosX(this RectTransform self, float x)
        {
            // Same copy-and-assign pattern as SetAlpha, leaving y untouched.
            var pos = self.anchoredPosition;
            pos.x = x;
            self.anchoredPosition = pos;
            return self;
        }

        /// <summary>
        /// Y座標を設定する
        /// </summary>
        public static RectTransform SetAnchoredPosY(this RectTransform self, float y)
        {
            var pos = self.anchoredPosition;
            pos.y = y;
            self.anchoredPosition = pos;
            return self;
        }

        /// <summary>
        /// 座標を設定する
        /// </summary>
        public static RectTransform SetAnchoredPos(this RectTransform self, float x, float y)
        {
            self.anchoredPosition = new Vector2(x, y);
            return self;
        }

        /// <summary>
        /// 座標を設定する
        /// </summary>
        public static RectTransform SetAnchoredPos(this RectTransform self, Vector2 pos)
        {
            self.anchoredPosition = pos;

            return self;
        }

        // 拡大縮小
        public static RectTransform SetScale(this RectTransform self, float x, float y)
        {
            return self.SetScale(new Vector2(x, y));
        }

        public static RectTransform SetScale(this RectTransform self, Vector2 scale)
        {
            // z of localScale is kept, so a scale of (1, 1, 1) set to (2, 3) becomes (2, 3, 1).
            var pos = self.localScale;
            pos.x = scale.x;
            pos.y = scale.y;
            self.localScale = pos;
            return self;
        }

		public static IEnumerable<Image> SetSprite(this IEnumerable<Image> self, Sprite sprite){
			// Every image gets the same sprite, and the input sequence itself is returned.
			foreach (Image image in self) {
				image.sprite = sprite;
			}
			return self;
		}

        // テクスチャからスプライトを生成
        public static Sprite CreateSprite(this Texture2D texture)
        {
            Sprite sprite = null;

            // A null texture gives a null sprite instead of throwing.
            if (texture != null)
            {
                // The sprite covers the whole texture with its pivot at the centre and takes the
                // texture's name.
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = texture.name;
                texture = null;
            }

            return sprite;
        }


        public static void SetActive(this UIBehaviour self, bool isActive)
        {
            // Unity's == treats destroyed objects as null too, so a missing or destroyed component
            // is skipped.
            if (self == null)
            {
                return;
            }

            self.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// On Click As Observable Self
        /// </summary>
        /// <returns>The click as observable self.</returns>
        /// <param name="self">Self.</param>
        public static IObservable<Button> onClickAsObservableSelf(this Button self)
        {
            // Each click emits the button itself, so one handler can tell merged buttons apart.
            return self.OnClickAsObservable().Select(_ => self);
        }

        /// <summary>
        /// On Click As Observable Once
        /// </summary>
        /// <returns>IObservable of Unit.</returns>
        /// <param name="self">Self.</param>
        public static IObservable<Unit> OnClickAsObservableOnce(this Button self)
        {
            // FirstOrDefault completes after the first click, so the subscriber gets one Unit and
            // is then done.
            return self.OnClickAsObservable().FirstOrDefault();


        }

		// 赤丸バッジ付与
		public static GameObject SetBagde(this GameObject self, GameObject childOriginal, Vector2 InitPos, int num = 0, string _name = "Badge")
		{
            // すでにバッジがある場合は数値だけ更新して返す
            if (self.Children().NullOrEmpty () == false && self.Children ().Any (a => a.name.Contains (_name) == true)) {
                // When a child's name contains _name, the first such child is reused instead of
                // adding another.
                var baggedEnableChild = self.Children ().FirstOrDefault (a => a.name.Contains (_name) == true);
                // num 0 leaves the existing text as it was, so passing 0 cannot clear a shown
                // count.
                if (baggedEnableChild != null && num != 0) {
                    var Text = baggedEnableChild.GetComponentInChildren<Text> ();
                    Text.text = num.ToString ();
                }
                return baggedEnableChild;
            }
            
			// Add from LINQ to GameObject instantiates childOriginal as a child of self.
			var badgeObject = self.Add(childOriginal);

            // Renaming to exactly _name lets later calls find this badge through the Contains
            // check.
            badgeObject.name = _name;
            badgeObject.GetComponent<RectTransform>().anchoredPosition = InitPos;
            badgeObject.SetActive(true);

            if (num != 0)
            {
                // The count goes into the first Text under the badge, so the prefab needs one
                // whenever num is nonzero.
                var Text = badgeObject.GetComponentInChildren<Text>();
                Text.text = num.ToString();
            }

			return badgeObject;
		}
		// 赤丸バッジ削除
		public static void DeleteBagde(this GameObject self, string _name = "Badge")
		{
            if (self.Children().NullOrEmpty() == false) {
				// Only the first child whose name contains _name is removed.
				var baggedObj = self.Children().FirstOrDefault(a => a.name.Contains(_name) == true);

				baggedObj.Destroy();
			}
		}
    }
}

namespace Codex
{
	using Unity.Linq;
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;

	public class PlayerMpController : Object2D
	{
		[ReadOnly]
		[SerializeField]
		private int currentMp = 0;

		[SerializeField]
		[ReadOnly]
		private bool isSealed = false;

		[SerializeField]
		private GameObject addtiveMpRes;

		public void SetMp(int mp)
		{
			// A new overlay is spawned on every call; the value changes at once, so a second call
			// during the animation builds on it, and each completed animation shows the value then held.
			int beforeMp = currentMp;
			currentMp = mp;
			GameObject res = this.gameObject.Add(addtiveMpRes);
			PlayerMpAnimation pmp = res.GetComponent<PlayerMpAnimation>();
			pmp.StartAnimationAsync().Subscribe(x =>
			{
				this.image.sprite = loadMpSprite(currentMp);
			}).AddTo(this.gameObject);

			// When MP does not rise the tween is cancelled with its completion run, so the change
			// shows at once without the pop.
			if (beforeMp >= mp)
			{
				LeanTween.cancel(pmp.gameObject, true);
			}

		}

		public void AddMp(int addValue)
		{
			int newMp = currentMp + addValue;
			// MP is capped at 10; for example 8 + 5 gives 10. Negative results are not clamped.
			if (newMp > 10) newMp = 10;
			SetMp(newMp);
		}

		private Sprite loadMpSprite(int mp)
		{
			// The sealed variant uses the same name with "a" appended, for example
			// "battle_frame_mp3a".
			string mp_name = "battle_frame_mp" + mp;
			if (isSealed)
			{
				mp_name += "a";
			}
			return SpriteLoader.loadSprite(mp_name);
		}

		public void SealedMark()
		{
			this.isSealed = true;
			// Redraws the current value so the sprite switches to the sealed variant.
			this.SetMp(currentMp);
		}

		public void SealedMarkDisable()
		{
			this.isSealed = false;
			this.SetMp(currentMp);
		}
	}
}

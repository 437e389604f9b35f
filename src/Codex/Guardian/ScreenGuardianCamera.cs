using UnityEngine;
using Datapool.Staticdata;

namespace Codex
{
	/// <summary>
	/// Camera put on a guardian model to render it into a texture: placed at offset from the
	/// model and named after the guardian and the screen.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class ScreenGuardianCamera : MonoBehaviour
	{
		[SerializeField] Vector3 offset = new Vector3(0f, 1f, -6f);

		public void SetTargetGuardianModel( GameObject model, Player_guardian sd, object screenKey )
		{
			name = "GuardianCamera_" + sd.ID + "_" + screenKey;
			transform.position = model.transform.position + offset;
			GetComponent<Camera>().enabled = true;
		}
	}
}

/*
 * Abstract reticle base: hide flags are None in play mode and HideAndDontSave in edit mode;
 * subclasses implement Initialize.
 */
using UnityEngine;

namespace UltimateTerrainsEditor
{
	public abstract class Reticle : MonoBehaviour
	{
		protected HideFlags ReticleHideFlags
		{
			get
			{
				if (Application.isPlaying)
				{
					return HideFlags.None;
				} else
				{
					return HideFlags.HideAndDontSave;
				}
		   }
		}

		public abstract void Initialize();
	}
}

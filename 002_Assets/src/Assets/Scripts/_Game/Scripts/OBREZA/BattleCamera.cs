/*
 * Keeps the most recently awakened camera in a static instance and switches an optional blur
 * Behaviour, calling UnblurScreen once in Start.
 */
using UnityEngine;

namespace OBREZA
{
	public class BattleCamera : MonoBehaviour 
	{
		[SerializeField] 
		Behaviour blurBehaviour = null;

		private static BattleCamera _battleCamera;
		/// <summary>
		/// This is null until Awake has run on some BattleCamera.
		/// </summary>
		public static BattleCamera instance 
		{
			get
			{
				return _battleCamera;
			}
		}
		
		void Awake()
		{
			_battleCamera = this;
		}

		void Start()
		{
			UnblurScreen();
		}

		public void BlurScreen()
		{
			if ( blurBehaviour != null )
			{
				blurBehaviour.enabled = false;
			}
		}
		
		public void UnblurScreen()
		{
			if ( blurBehaviour != null )
			{
				blurBehaviour.enabled = false;
			}
		}
	}
}

/*
 * Shows the gameplay background sprite and sizes it to a region supplied by events. Start
 * subscribes the handlers and OnDestroy removes the same set. OnGameLoaded fetches the
 * SpriteRenderer and loads a texture chosen from m_episodeFileName, while
 * OnSetupGamePlayBackgroundEvent supplies the bounds. Either may arrive first, so _requestLayout
 * records that bounds exist, and whichever of the two finishes second runs LayoutBackground. A
 * separate handler pushes the two side sprites out against the environment walls, and super mode
 * switches the FX_Fire component on or off.
 */
using System.IO;

using UnityEngine;

using SolneDex.Bubble.Play.Event;

namespace SolneDex.Bubble.Play {
	public class GamePlayBackground : MonoBehaviour {
		[SerializeField]
		private string[] m_episodeFileName;

		private Rect _bounds;

		private SpriteRenderer _spriteRender;

		/// <summary>
		/// Set once bounds have arrived, so that a texture finishing its load later still triggers
		/// layout; cleared again on each game load.
		/// </summary>
		private bool _requestLayout;

		[SerializeField]
		private SpriteRenderer _leftTransRender;

		[SerializeField]
		private SpriteRenderer _rightTransRender;

		public Rect GetBounds() {
			return _bounds;
		}

		private void SetBounds(Rect rect) {
			_bounds = rect;
		}

		public bool IsBackgroundLoaded() {
			return _spriteRender.sprite != null;
		}

		#region Unity events
		void Start() {
			CurrentEventManager.Subscribe<OnGameLoadedEvent> (OnGameLoaded);
			CurrentEventManager.Subscribe<OnSetupGamePlayBackgroundEvent> (OnUpdateBounds);
			CurrentEventManager.Subscribe<OnEnvColliderSetupEvent> (OnEnvColliderSetup);
			GameEvent.m_onSuperModeEvent += OnSuperModeChanged;

			// init
			(GetComponent<FX_Fire> ().enabled) = false;
		}

		void OnDestroy() {
			CurrentEventManager.Unsubscribe<OnGameLoadedEvent> (OnGameLoaded);
			CurrentEventManager.Unsubscribe<OnSetupGamePlayBackgroundEvent> (OnUpdateBounds);
			CurrentEventManager.Unsubscribe<OnEnvColliderSetupEvent> (OnEnvColliderSetup);
			GameEvent.m_onSuperModeEvent -= OnSuperModeChanged;
		}
		#endregion

		#region Event handling
		private void OnGameLoaded(OnGameLoadedEvent e) {
            // _spriteRender is assigned only here, so OnUpdateBounds and IsBackgroundLoaded depend
            // on OnGameLoaded having run first.
            _spriteRender = GetComponent<SpriteRenderer>();
            _requestLayout = false;

			LoadBackground ();
		}

		private void OnSuperModeChanged(bool isSuperMode, bool lastIsSuperMode, int count)
		{
			(GetComponent<FX_Fire> ().enabled) = isSuperMode;
		}

		private string GetBackgroundTexturePath(string fileName) {
			string path = Path.Combine (Application.streamingAssetsPath, "GamePlay/BG/");
			path = Path.Combine (path, fileName);

			if (Application.platform != RuntimePlatform.Android) {
				path = "file://" + path; //dont add to android
			}
			return path;
		}

		private void OnUpdateBounds(OnSetupGamePlayBackgroundEvent e) {
			_requestLayout = true;
			SetBounds(e.region);
			if (_spriteRender.sprite != null) {
				LayoutBackground();
			}			
		}

		private void OnEnvColliderSetup(OnEnvColliderSetupEvent e) {
			EnvColliderManager envColliderMgr = EnvColliderManager.Instance;
			float leftWallX = envColliderMgr.leftWall.transform.position.x;
			float rightWallX = envColliderMgr.rightWall.transform.position.x;

			Bounds leftBounds = _leftTransRender.bounds;

			Vector3 leftPos = _leftTransRender.transform.position;
			// Puts the left sprite half its width to the left of the wall: a wall at x = -3 and a
			// width of 2 give x = -4, so a centred sprite ends at the wall. The right sprite
			// mirrors this on the other side.
			leftPos.x = leftWallX - leftBounds.size.x / 2;
			_leftTransRender.transform.position = leftPos;
			Debug.Log ("OnEnvColliderSetup, left = " + leftPos);


			Bounds rightBounds = _rightTransRender.bounds;

			Vector3 rightPos = _rightTransRender.transform.position;
			rightPos.x = rightWallX + rightBounds.size.x / 2;
			_rightTransRender.transform.position = rightPos;
			Debug.Log ("OnEnvColliderSetup, right = " + rightPos);


			Debug.Log ("OnEnvColliderSetup, left = "+ leftWallX + " right = " + rightWallX);
		}
		#endregion

		#region Util
		private string GetCurFileName()
		{
			PlaySceneSettings playSceneSettings = this.FindObjectOfTypeInCache<PlaySceneSettings> ();
			int levelName = playSceneSettings.levelDefinition.m_levelName;

			int index = GameUtil.IsNightByLevelName (levelName);
			// Keeps the index inside the array, e.g. a result of 3 with two file names selects
			// index 1.
			index = Mathf.Clamp (index, 0, m_episodeFileName.Length - 1);
            string fileName = m_episodeFileName[index];

            return GetBackgroundTexturePath(fileName);
		}

		private void LoadBackground() {
			string fileName = GetCurFileName ();
			Texture2D texture = TextureManager.Instance.LoadTexSync (fileName, LoadBackgroundWithTexture);
			// A non-null return is applied at once; otherwise the texture arrives only through the
			// callback handed to LoadTexSync.
			if (texture != null) {
				LoadBackgroundWithTexture (texture);
			}
		}

		private void LoadBackgroundWithTexture(Texture2D texture) {
			string fileName = GetCurFileName();

			TextureManager.Instance.ReleaseTexture (fileName);

			Sprite sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
			_spriteRender.sprite = sprite;
			if (_requestLayout) {
				LayoutBackground ();
			}
		}

		private void LayoutBackground() {
			Bounds spriteBounds = _spriteRender.sprite.bounds;
			float z = transform.localPosition.z;

			Vector3 localPos = new Vector3(0, _bounds.center.y, z);

			float widthRatio = _bounds.width / spriteBounds.size.x;
			float heightRatio = _bounds.height / spriteBounds.size.y;

			// The larger ratio makes the sprite cover the whole region and overflow on one axis:
			// bounds of 10 x 20 over a 5 x 5 sprite give ratios 2 and 4, so scale 4 yields 20 x
			// 20. X is centred at 0 and z is kept.
			float scale = Mathf.Max(widthRatio, heightRatio);
			transform.localPosition = localPos;
			transform.localScale = new Vector3(scale, scale, 1);
		}
		#endregion
	}
}

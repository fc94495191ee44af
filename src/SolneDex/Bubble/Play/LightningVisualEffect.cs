/*
 * Plays a lightning strike at the originator's position. It spawns an explosion particle with
 * sound, plays an alpha plane fade over the game camera, and places a thunder particle at the play
 * area's side edge nearest that position, rotated 90 degrees about Y one way or the other. A sound
 * entity then slides 8 local units away from that edge's sign. Completion is reported at once, and
 * the effect despawns itself half a second later.
 */
using DG.Tweening;
using System.Collections;
using SolneDex.Bubble.Audio;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
	public class LightningVisualEffect : BubbleVisualEffect
	{
		[HideInInspector]
		public Vector2				m_targetPosition;
		[HideInInspector]
		public Vector2				m_fromPosition;
		[HideInInspector]
		public GameObject			m_originatorObject;
		[HideInInspector]
		public Vector3				m_originatorPosition;

		public override void OnSpawn()
		{
			// Clearing the originator on spawn means a pooled instance falls back to
			// m_originatorPosition unless the caller assigns a new object.
			m_originatorObject = null;
			base.OnSpawn();
		}

		public override void TriggerEffect()
		{
			StartCoroutine(Do());
		}

		IEnumerator Do()
		{
			// The live object's position is read at trigger time, so a moved originator is
			// followed.
			Vector3 pos = (m_originatorObject != null) ? m_originatorObject.transform.position : m_originatorPosition;
			GamePlayScene playScene = GamePlayScene.Instance;
			GameEnv gameEnv = this.FindObjectOfTypeInCache<GameEnv>();
			{
				// create particle effect
				ParticleEntity entity = playScene.m_prefabFactory.m_particleLighteningExplodePrefab.SpawnEntity<ParticleEntity>();
				entity.transform.SetParent(playScene.m_gameEnv.m_particleRootTr, false);
				entity.transform.position = new Vector3(pos.x, pos.y, -3.1f);
				AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Lightning, entity.gameObject);
			}
			{
				// create alpha plane
				AlphaPlane alphaPlane = playScene.m_prefabFactory.CreateEntity<AlphaPlane>(PrefabName.AlphaPlane);
				alphaPlane.transform.SetParent(gameEnv.m_objectRootTr, true);
				alphaPlane.Init(this.FindObjectOfTypeInCache<GamePlayUIManager>().m_gameCamera);
				alphaPlane.PlayAnim(0.8f);
			}
			{
				// create sky lightning
				ParticleEntity entity = playScene.m_prefabFactory.m_particleThunderPrefab.SpawnEntity<ParticleEntity>();
				entity.transform.SetParent(gameEnv.m_particleRootTr, false);
				Vector3 rotation = Vector3.zero;

				// An origin left of x = 0 selects xMin with -90 degrees, and any other origin
				// selects xMax with 90 degrees. pos.x is overwritten here, so the sound entity
				// below also starts at that edge.
				if (pos.x < 0f)
				{
					rotation.y = -90f;
					pos.x = playScene.m_gameLevel.m_playArea.xMin;
				}
				else
				{
					rotation.y = 90f;
					pos.x = playScene.m_gameLevel.m_playArea.xMax;
				}

				entity.transform.position = new Vector3(pos.x, pos.y, -3.1f);
				entity.transform.rotation = Quaternion.Euler(rotation);
			}
			SfxSoundEntity soundFx = playScene.m_prefabFactory.CreateEntity<SfxSoundEntity>(PrefabName.SfxSound);
			soundFx.transform.SetParent(gameEnv.m_objectRootTr, false);
			soundFx.transform.position = pos;
			soundFx.transform.DOLocalMoveX(soundFx.transform.localPosition.x - Mathf.Sign(pos.x) * 8f, 0.5f, false);
			soundFx.Play(SfxSoundType.Sfx_Lightning, soundFx.gameObject);
			// OnComplete fires before the 0.5 s wait, while the 0.5 s sound tween is still
			// running. The despawn comes after the wait, once the tween has had its full duration.
			OnComplete();
			yield return new WaitForSeconds(0.5f);
			this.Despawn();
		}
	}
}

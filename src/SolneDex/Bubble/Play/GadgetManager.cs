/*
 * Places up to four pooled gadgets at spawn points inside a collider-defined region, and removes
 * or levels them up in response to game events. Each OnSetupGadageRegionEvent stretches
 * m_colliderBox1 to the play area's left edge, adds its bounds as a region, and rebuilds
 * m_spawnPositionList by Poisson disk sampling over all regions. Spawning takes a random point out
 * of that list, and despawning puts the gadget's point back. Gadgets fly in from and out to a
 * random spot on the screen's left or right edge, and their collisions play a cycling bounce
 * sound.
 */
using System;
using System.Collections.Generic;
using Dest.Math;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Play.Event;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
	public class GadgetManager : MonoBehaviour
	{
		private List<Rect> m_regionList;

		[SerializeField]
		private float outerSize = 0.8f;

		[SerializeField]
		public float rightLeftPadding = 0.2f;

		private const int m_maxGadgetCount = 4;

		private List<GadgetEntity> m_entityList = new List<GadgetEntity>(m_maxGadgetCount);

		public GadgetPool m_pool;

		private List<Vector2> m_spawnPositionList;

		private List<Vector2> m_usedPositionList = new List<Vector2>();

		private GameFactory m_bubbleFactory;

		private BubbleShooterManager m_bubbleShooterManager;

		private GamePlayUIManager m_guiManager;

		private BubbleScoreManager m_scoreManager;

		public BoxCollider2D m_colliderBox1;

		[SerializeField]
		private float _bounceTimeInterval = 1f;

		private int m_curBounceTypeIndex;

		private float m_lastBounceSoundTime;

		public static readonly SfxSoundType[] m_bounceTypes = new SfxSoundType[3]
		{
			SfxSoundType.Sfx_DragonFly_Bounce_1,
			SfxSoundType.Sfx_DragonFly_Bounce_2,
			SfxSoundType.Sfx_DragonFly_Bounce_3
		};

		public int m_gadgetCount => m_entityList.Count;

		private void Awake()
		{
			if (m_pool == null)
			{
				m_pool = GetComponent<GadgetPool>();
			}
			if(m_pool)
			{
				m_pool.CreatePool(m_maxGadgetCount);
			}
			m_regionList = new List<Rect>();
		}

		private void CreateSpawnPoint()
		{
			if (m_spawnPositionList == null)
			{
				m_spawnPositionList = new List<Vector2>();
			}
			else
			{
				m_spawnPositionList.Clear();
			}
			foreach (Rect region in m_regionList)
			{
				// outerSize is the sampler's spacing between points; the samples are in world
				// space because the region comes from the collider's world bounds.
				List<Vector2> samples = new PoissonDiskSampler(Rand.Instance, region.min, region.max, outerSize).Sample();
				m_spawnPositionList.AddRange(samples);
			}
		}

		private void Start()
		{
			m_bubbleFactory = CachedMonoBehavior<GameFactory>.Instance;
			m_bubbleShooterManager = CachedMonoBehavior<BubbleShooterManager>.Instance;
			m_guiManager = CachedMonoBehavior<GamePlayUIManager>.Instance;
			m_scoreManager = CachedMonoBehavior<BubbleScoreManager>.Instance;
			CurrentEventManager.Subscribe<OnGameStartEvent>(OnGameStart);
			CurrentEventManager.Subscribe<OnSetupGadageRegionEvent>(UpdateRegion);
			GameEvent.m_despawnGadgetEvent += OnDespawnGadget;
			GameEvent.m_spawnGadgetEvent += OnSpawnGadget;
		}

		private void OnDestroy()
		{
			CurrentEventManager.Unsubscribe<OnGameStartEvent>(OnGameStart);
			CurrentEventManager.Unsubscribe<OnSetupGadageRegionEvent>(UpdateRegion);
			GameEvent.m_despawnGadgetEvent -= OnDespawnGadget;
			GameEvent.m_spawnGadgetEvent -= OnSpawnGadget;
		}

		private void OnDespawnGadget()
		{
			DespawnRandom();
		}

		private void TuneRegion()
		{
			Bounds bounds = m_colliderBox1.bounds;
			Rect playArea = this.FindObjectOfTypeInCache<GameLevel>().m_playArea;
			Vector3 max = bounds.max;
			Vector3 min = bounds.min;
			// Only the left edge moves. A play area starting at x = -3 with padding 0.2 puts the
			// box's left side at -2.8, while its top, bottom and right stay where they were.
			min.x = playArea.min.x + this.rightLeftPadding;
			bounds = new Bounds(min, Vector3.zero);
			bounds.Encapsulate(max);
			m_colliderBox1.size = bounds.size;
			// The new world-space center is converted into the collider's local space to become
			// its offset.
			m_colliderBox1.offset = m_colliderBox1.transform.InverseTransformPoint(bounds.center);
		}

		private void UpdateRegion(OnSetupGadageRegionEvent e)
		{
			TuneRegion();
			Bounds bounds = m_colliderBox1.bounds;
			Rect region = new Rect();
			region.position = bounds.min;
			region.size = bounds.size;
			m_regionList.Add(region);
			CreateSpawnPoint();
		}

		private void OnGameStart(OnGameStartEvent e)
		{
			if (e.isRestart)
			{
				// Each DespawnRandom call removes one entity, so the loop ends. A speed of 0 pools
				// each gadget at once instead of flying it out.
				while (m_gadgetCount > 0)
				{
					DespawnRandom(0f);
				}
			}
			m_curBounceTypeIndex = 0;
			m_lastBounceSoundTime = 0f;
		}

		private GadgetEntity SpawnGadget(Vector2 fromWorldPosition)
		{
			// Returns null when every sampled point is already taken by a live gadget.
			if (m_spawnPositionList.Count == 0)
			{
				Debug.LogError("no spawn point");
				return null;
			}
			Vector2 fromLocalPosition = base.transform.InverseTransformPoint(fromWorldPosition);
			GadgetEntity gadgetEntity = m_pool.Get();
			gadgetEntity.gameObject.SetActive(true);
			gadgetEntity.InitGadget();
			int index = Rand.Instance.NextInt(m_spawnPositionList.Count);
			Vector2 spawnPosition = m_spawnPositionList[index];
			// The point leaves the free list until DespawnRandom puts it back.
			m_spawnPositionList.RemoveAt(index);
			m_usedPositionList.Add(spawnPosition);
			Vector3 spawnLocalPoint = base.transform.InverseTransformPoint(spawnPosition);
			// worldPositionStays false keeps the gadget's local coordinates, which GadgetEnter's
			// tween works in.
			gadgetEntity.transform.SetParent(base.transform, false);
			// Subscribed after InitGadget, which clears the entity's earlier handlers.
			gadgetEntity.m_onCollision += OnGadgetCollision;
			m_entityList.Add(gadgetEntity);
			gadgetEntity.GadgetEnter(fromLocalPosition, spawnLocalPoint);
			return gadgetEntity;
		}

		public void SpawnRandomFrom(Vector2 fromWorldPos, bool fromRandomPosition)
		{
			if (fromRandomPosition)
			{
				fromWorldPos = GetRandomPosition();
			}
			SpawnGadget(fromWorldPos);
		}

		public void DespawnRandom(float speed = -1f)
		{
			if (m_gadgetCount == 0)
			{
				return;
			}
			int index = Rand.Instance.NextInt(m_entityList.Count);
			GadgetEntity gadgetEntity = m_entityList[index];
			m_entityList.RemoveAt(index);
			// The stored local spawn point is converted back to world space to match the other
			// entries in the free list.
			Vector2 spawnPosition = base.transform.TransformPoint(gadgetEntity.m_spawnLocalPosition);
			m_spawnPositionList.Add(spawnPosition);
			Vector2 randomPosition = GetRandomPosition();
			randomPosition = base.transform.InverseTransformPoint(randomPosition);
			gadgetEntity.GadgetExit(randomPosition, speed);
			gadgetEntity.m_onCollision -= OnGadgetCollision;
		}

		private void OnDrawGizmos()
		{
			if(m_regionList == null)
			{
				return;
			}
			Gizmos.color = Color.green;
			foreach (Rect region in m_regionList)
			{
				GameUtil.DrawGizmosRect(region);
			}
		}

		private GadgetEntity PickLowestLevelGadget()
		{
			if (m_entityList.Count == 0)
			{
				return null;
			}
			// Sorts m_entityList in place by ascending level. The reordering does no harm because
			// DespawnRandom picks by random index.
			m_entityList.Sort((GadgetEntity l, GadgetEntity r) => l.m_level - r.m_level);
			return m_entityList[0];
		}

		private void OnSpawnGadget(UnityEngine.Vector3 fromPos, bool fromRandomPos)
		{
			// At the cap of four, or with no free point, a spawn request levels up the
			// lowest-level gadget instead; with no gadgets at all, the request is dropped.
			if (m_gadgetCount >= m_maxGadgetCount || m_spawnPositionList.Count == 0)
			{
				GadgetEntity gadgetEntity = PickLowestLevelGadget();
				if (gadgetEntity)
				{
					gadgetEntity.LevelUp();
				}
				return;
			}
			SpawnRandomFrom(fromPos, fromRandomPos);
		}

		private void OnGadgetCollision(GadgetEntity gadgetEntity)
		{
			PlayBounceSound(gadgetEntity);
		}

		private void PlayBounceSound(GadgetEntity gadgetEntity)
		{
			float time = Time.time;
			// Hits closer together than _bounceTimeInterval step through the three sounds in
			// order, and a longer gap restarts at the first. With an interval of 1, hits at t =
			// 10, 10.5 and 11.2 play sounds 1, 2 and 3. A fourth hit at 11.8 wraps to sound 1, and
			// one at 14 restarts at sound 1.
			if (time - m_lastBounceSoundTime > _bounceTimeInterval)
			{
				m_curBounceTypeIndex = 0;
			}
			else
			{
				m_curBounceTypeIndex++;
				if (m_curBounceTypeIndex >= m_bounceTypes.Length)
				{
					m_curBounceTypeIndex = 0;
				}
			}
			m_lastBounceSoundTime = time;
			Singleton<AudioManager>.Instance.PlaySound(m_bounceTypes[m_curBounceTypeIndex], base.gameObject);
		}

		private Vector2 GetRandomPosition()
		{
			// Half the visible width of the orthographic camera: a size of 5 and an aspect of
			// 0.5625 give 2.8125.
			float halfWidth = m_guiManager.m_gameCamera.orthographicSize * m_guiManager.m_gameCamera.aspect;
			float yRange = 1f;
			float y = Rand.Instance.NextFloat(0f - yRange, yRange);
			Vector2 result;
			// The side follows the sign of the manager's own local x: negative picks the left
			// edge, otherwise the right. y is random within ±1.
			if (base.transform.localPosition.x < 0f)
			{
				result = new Vector3(0f - halfWidth, y);
			}
			else
			{
				result = new Vector3(halfWidth, y);
			}
			return result;
		}
	}
}

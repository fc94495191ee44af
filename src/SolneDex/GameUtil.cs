using System.IO;
using SolneDex.Bubble;
using SolneDex.Bubble.Play;
using UnityEngine;

namespace SolneDex
{
    public static class GameUtil
    {
        // a StreamingAssets file as a WWW url (a plain path on Android, where it lies in the apk)
        public static string GetStreamAssetFullPath(string folder, string fileName)
        {
            string path = Path.Combine(Path.Combine(Application.streamingAssetsPath, folder), fileName);
            if (Application.platform != RuntimePlatform.Android)
            {
                path = "file://" + path;
            }
            return path;
        }

        // the outermost canvas above the transform (null when there is none)
        public static Canvas GetRootCanvas(Transform tr)
        {
            Canvas canvas = tr.GetComponentInParent<Canvas>();
            return canvas != null ? canvas.rootCanvas : null;
        }

        // the screen rect covered by a world-space rect seen by the camera (no camera: an overlay canvas, world is screen)
        public static Rect GetScreenRect(Rect worldRect, Camera camera)
        {
            Vector2 min = worldRect.min;
            Vector2 max = worldRect.max;
            if (camera != null)
            {
                min = camera.WorldToScreenPoint(min);
                max = camera.WorldToScreenPoint(max);
            }
            // Min and max are taken again because the camera can flip an axis, so width and height
            // are never negative.
            return new Rect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y));
        }

        public static Rect GetScreenRect(RectTransform rectTransform, Camera camera)
        {
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            // Corners 0 and 2 are bottom-left and top-right. Only their x and y are used, so a
            // rotated rect gives the box of those two points.
            return GetScreenRect(new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y), camera);
        }

        public static void DrawGizmosRect(Rect rect)
        {
            Vector3 a = new Vector3(rect.xMin, rect.yMin);
            Vector3 b = new Vector3(rect.xMax, rect.yMin);
            Vector3 c = new Vector3(rect.xMax, rect.yMax);
            Vector3 d = new Vector3(rect.xMin, rect.yMax);
            Gizmos.DrawLine(a, b);
            Gizmos.DrawLine(b, c);
            Gizmos.DrawLine(c, d);
            Gizmos.DrawLine(d, a);
        }

        public static void DrawGizmosRect(Bounds bounds)
        {
            // z is dropped and the rect is drawn at z 0.
            DrawGizmosRect(new Rect(bounds.min.x, bounds.min.y, bounds.size.x, bounds.size.y));
        }

        // the play scene is left: every pooled entity goes
        public static void DestroyAllRecycleGameObjectPool()
        {
            PoolExtensions.DestroyAllPools();
        }

        // Offset cells of the bubble grid: col from the left, row down from the roof row 0. Even rows are long
        // (11 columns), odd rows short (10), shifted half a cell right. Axial HexPoint: Y = -row, world x ~ X + Y/2.
        public static void HexPointToOffsetPoint(int x, int y, out int col, out int row)
        {
            // y >> 1 rounds toward minus infinity: HexPoint (3, -3) gives col 3 + (-2) = 1 and row
            // 3, and OffsetPointToHexPoint(1, 3) gives it back.
            col = x + (y >> 1);
            row = -y;
        }

        public static Vector2Int HexPointToOffsetPoint(HexPoint point)
        {
            int col, row;
            HexPointToOffsetPoint(point.X, point.Y, out col, out row);
            return new Vector2Int(col, row);
        }

        public static HexPoint OffsetPointToHexPoint(int col, int row)
        {
            int y = -row;
            return new HexPoint(col - (y >> 1), y);
        }

        public static bool IsLongRow(int row)
        {
            // The bit test also holds for negative rows.
            return (row & 1) == 0;
        }

        public static void SetLocalZ(this Transform tr, float z)
        {
            Vector3 p = tr.localPosition;
            tr.localPosition = new Vector3(p.x, p.y, z);
        }

        // the play background of a level: 0 by day, 1 by night; the episodes take turns, the first by day
        public static int IsNightByLevelName(int levelName)
        {
            var levelManager = SolneDex.Bubble.Level.LevelManager.Instance;
            var levelInfo = levelManager != null ? levelManager.GetLevelInfo(levelName) : null;
            if (levelInfo == null || levelInfo.m_definition == null)
            {
                return 0;
            }
            // Even episodes are night: episode 2 gives 1 and episode 3 gives 0. With no manager or
            // level info, the result falls back to day.
            return levelInfo.m_definition.m_episodeName % 2 == 0 ? 1 : 0;
        }

        public static void SetGameObjectLayer(this GameObject go, int layer)
        {
            go.layer = layer;
            // This recurses through every child, inactive ones included.
            foreach (Transform child in go.transform)
            {
                SetGameObjectLayer(child.gameObject, layer);
            }
        }

        // the sprite's size in world units at scale 1 (a null sprite has none)
        public static Vector2 GetSpriteOriginalSize(Sprite sprite)
        {
            if (sprite == null)
            {
                return Vector2.zero;
            }
            // A 200 x 100 pixel sprite at 100 pixels per unit is 2 x 1 units.
            return sprite.rect.size / sprite.pixelsPerUnit;
        }
    }
}

/*
 * Static helpers for gameplay and UI code. Screen points are divided by the UI camera scale and
 * then projected through The.camera onto a plane of fixed z. Sprite names are built from
 * lowercased kinds. Memory cleanup is throttled by a real-time timer and escalates with a running
 * count. Both Unity's and the game logic's time scales are controlled, and widget positions are
 * set either keeping the current z or replacing it.
 */
using System;
using UnityEngine;
using Assets.Scripts.Be.Data;
using Assets.Scripts.Be.Data.Common;
using Assets.Scripts.Be.Data.GameObject;
    public static class SdUtils
    {

        /// <summary>
        /// SoftMemoryClean acts only once this has ended, then replaces it with RealTimer(30).
        /// </summary>
        private static RealTimer lastMemoryCleanTimer = new RealTimer();

        /// <summary>
        /// Get world point of vector. 
        /// N.B: GUI camera when click and ScreenToWorldPoint must be the same.
        /// </summary>
        /// <param name="position">Screen position</param>
        /// <param name="z">world Z</param>
        /// <returns>world point of screen point</returns>
        public static Vector3 ScreenToGame(Vector3 position, float z = 0)
        {
            // Plane.Raycast's result is ignored. When the ray is parallel to the plane the
            // distance is 0 and the ray origin is returned.
            Ray ray = The.camera.ScreenPointToRay(ScreenToCamera(position));
            var plane = new Plane(Vector3.back, new Vector3(0, 0, z));
            float f;
            plane.Raycast(ray, out f);
            return ray.GetPoint(f);
        }

        /// <summary>
        /// Get world point of vector
        /// </summary>
        /// <param name="position">Screen position</param>
        /// <returns>world point of camera</returns>
        public static Vector3 ScreenToWorldAtCamera(Vector3 position)
        {
            return The.camera.ScreenToWorldPoint(position);
        }

        public static Vector2 ScreenToCamera(Vector2 position)
        {
            // With CameraScale 2, the screen point (800, 600) becomes (400, 300).
            return new Vector2(position.x/The.ui.CameraScale, position.y/The.ui.CameraScale);
        }

        /// <summary>
        /// Allow load resources
        /// </summary>
        /// <returns>true if allowed load</returns>
        public static bool AllowResourceLoad()
        {
            // False only while the scene named "Loader" or "ResourcesLoadStub" is loaded.
            return Application.loadedLevelName != "Loader" && Application.loadedLevelName != "ResourcesLoadStub";
        }

        public static string GetSpriteName(MonsterKind monsterKind, string type = "icon90")
        {

            // The pattern is "<kind lowercased>-monster-<type>"; the spell and building overloads
            // follow the same shape.
            return monsterKind.ToString().ToLower() + "-monster-" + type;
        }

        public static string GetSpriteName(SpellKind spellKind, string type = "icon90", int stage = 0)
        {
            if (stage == 0)
            {
                return spellKind.ToString().ToLower() + "-spell-" + type;
            }
            else
            {
                // Stage 0 omits the stage part, and higher stages are capped at 6, so stage 9
                // produces "-stage6-".
                return spellKind.ToString().ToLower() + "-stage" + Math.Min(stage, 6) + "-spell-" + type;
            }
        }

        public static string GetSpriteName(BuildingKind buildingKind, string type = "icon90")
        {
            return buildingKind.ToString().ToLower() + "-building-" + type;
        }

        /// <summary>
        /// Race.None maps to UnknownMonster. A race missing from MultiplayerSetup.HeroMonster logs
        /// a warning and gives MonsterKind.None.
        /// </summary>
        public static MonsterKind RaceMonster(this Race currentRace)
        {
            if (currentRace == Race.None)
            {
                return MonsterKind.UnknownMonster;
            }

            if (MultiplayerSetup.HeroMonster.ContainsKey(currentRace))
            {
                return MultiplayerSetup.HeroMonster[currentRace];
            }

            Debug.LogWarning("Not found kind for race:" + currentRace);
            return MonsterKind.None;
        }

        /// <summary>
        /// Generate user name
        /// </summary>
        public static string GenerateMyName()
        {
            // Unity's integer Random.Range excludes its maximum, so the suffix runs from 0 to 998.
            return Localization.Get("UnknownNick") + UnityEngine.Random.Range(0, 999);
        }

        private static int CleanNumber;


        /// <summary>
        /// Returns true only when a clean ran. CleanNumber is incremented inside CleanMemory before
        /// the check here, so the low-memory message first appears on the 3rd clean, then on the
        /// 6th, and so on.
        /// </summary>
        public static bool SoftMemoryClean()
        {
            if (lastMemoryCleanTimer.IsEnded())
            {
                lastMemoryCleanTimer = new RealTimer(30);
                CleanMemory();
                if (CleanNumber%3 == 0)
                {
                    The.ui.messages.Add(Localization.Get("LowMemory"), MessageKind.SubCentred, "LowMemory");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every call forces a full collection and logs the change in managed heap bytes, which is
        /// negative when memory is freed. Every 7th call also purges PrefabLibrary and ResourceBase
        /// and unloads unused assets. Every 14th call also clears ObjectPool, before those purges.
        /// </summary>
        private static void CleanMemory()
        {
            CleanNumber++;
            long memory = GC.GetTotalMemory(false);
            GC.Collect(2, GCCollectionMode.Forced);
            Debug.Log("GC " + (GC.GetTotalMemory(false) - memory) + " try " + CleanNumber);
            if (CleanNumber%14 == 0)
            {
                Debug.Log("ObjectPool.Clear()");
                ObjectPool.Clear();
            }
            if (CleanNumber%7 == 0)
            {
                PrefabLibrary.Purge();
                ResourceBase.Purge();
                Debug.Log("Resources.UnloadUnusedAssets()");
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Unity's Time.timeScale is always set; the game logic's own scale is set only when the
        /// flag is true.
        /// </summary>
        public static void SetTimeScale(float i, bool setGameTimeScale = false)
        {
            Time.timeScale = i;
            if (setGameTimeScale)
            {
                SetGameTimeScale(i);
            }
        }

        public static void SetGameTimeScale(float i)
        {
            if (The.gameLogic != null)
            {
                The.gameLogic.GameTimeScale = i;
            }
        }

        /// <summary>
        /// Puts both scales back to 1 and, when game logic exists, clears its pause.
        /// </summary>
        public static void ResetTimeScale()
        {
            SetTimeScale(1, true);
            if (The.gameLogic != null)
            {
                The.gameLogic.ResetPause();
            }
        }

        public static void PlaySound(AudioClip sound)
        {
            NGUITools.PlaySound(sound, UIUtils.GetSoundsVolume());
        }

        /// <summary>
        /// Truncated minutes and seconds without zero padding: 125.7 gives "2:5".
        /// </summary>
        public static string ToStringTime(float duration)
        {
            return (int)(duration / 60) + ":" + (int)(duration % 60);
        }

        /// <summary>
        /// Maps a pivot to normalized offsets, with 0 at the left or bottom and 1 at the right or
        /// top. TopRight gives (1, 1), Center gives (0.5, 0.5), and BottomLeft gives (0, 0).
        /// </summary>
        public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
        {
            var pivotOffset = Vector2.zero;
            if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom)
            {
                pivotOffset.x = 0.5f;
            }
            else if (pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight || pv == UIWidget.Pivot.TopRight)
            {
                pivotOffset.x = 1f; 
            }else
            {
                pivotOffset.x = 0;
            }
            if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right)
            {
                pivotOffset.y = 0.5f;
            }
            else if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.TopRight)
            {
                pivotOffset.y = 1;
            } else
            {
                pivotOffset.y = 0;
            }
            return pivotOffset;
        }

        public static void SetPosition(XmlSprite sprite, Vector2 newPos)
        {
            SetPosition(sprite.transform, newPos);
        }

        public static void SetPosition(UISprite sprite, Vector2 newPos)
        {
            SetPosition(sprite.transform, newPos);
        }

        public static void SetPosition(UILabel sprite, Vector2 newPos)
        {
            SetPosition(sprite.transform, newPos);
        }

        public static void SetPosition(XmlLabel sprite, Vector2 newPos)
        {
            SetPosition(sprite.transform, newPos);
        }

        public static void SetPosition(GameObject sprite, Vector2 newPos)
        {
            SetPosition(sprite.transform, newPos);
        }

        /// <summary>
        /// Keeps the transform's current local z and replaces only x and y; the Vector3 overload
        /// below replaces all three.
        /// </summary>
        public static void SetPosition(Transform spriteTransform, Vector2 newPos)
        {
            Vector3 stPos = spriteTransform.localPosition;
            spriteTransform.localPosition = new Vector3(newPos.x, newPos.y, stPos.z);
        }

        public static void SetPosition(Transform spriteTransform, Vector3 newPos)
        {
            spriteTransform.localPosition = new Vector3(newPos.x, newPos.y, newPos.z);
        }

        public static void SetPosition(XmlSprite sprite, int x, int y)
        {
            Transform spriteTransform = sprite.transform;
            SetPosition(spriteTransform,new Vector2(x, y));
        }

        public static void SetSpriteName(this GameObject findChild, string spriteName)
        {
            SetSpriteName(findChild.transform, spriteName);
        }
        /// <summary>
        /// For a UISprite, an empty name hides the sprite's object instead of being assigned. An
        /// XmlSprite, used only when no UISprite is present, takes the name as given, even if it is
        /// empty.
        /// </summary>
        public static void SetSpriteName(Transform findChild, string spriteName)
        {
            var uiSprite = findChild.GetComponent<UISprite>();
            if (uiSprite != null)
            {
                if (spriteName != string.Empty)
                {
                    uiSprite.spriteName = spriteName;
                }
                else
                {
                    NGUITools.SetActive(uiSprite.gameObject, false);
                }
            }else
            {
                XmlSprite xmlSprite = findChild.GetComponent<XmlSprite>();
                if (xmlSprite != null)
                {
                    xmlSprite.spriteName =spriteName;
                }
            }
        }

        /// <summary>
        /// A null or empty type gives "&lt;resource&gt;-icon"; otherwise the type is appended after
        /// "-icon-".
        /// </summary>
        public static string GetSpriteName(ResourceType resourceType, string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                return resourceType.ToString().ToLower() + "-icon";
            }
            return resourceType.ToString().ToLower() + "-icon-" + type; 
    }

    }

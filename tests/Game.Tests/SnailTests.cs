/*
 * Drives the snail game through scripted frames, simulated input and a fake Photon server, and
 * asserts what the local and remote snails, their weapons, the HUD and level props do in response.
 * Most tests first call RunInFreshProgram, then boot to the lobby, register a test level, join a
 * match room with one rival and start play through EnterBattle. Input goes through the first
 * Rewired player, and network traffic is injected or read back through PhotonServer. Frames
 * advance only through UnityHost.RunFrames or RunUntil, so every assertion follows an explicit
 * number of frames. The few tests that skip RunInFreshProgram build plain objects directly in the
 * scene and test one component on its own.
 */
using System.Collections.Generic;
using System.Linq;
using Snails;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class SnailTests : TestWorld
    {
        /// <summary>
        /// Spawn point for the local snail, half a unit above the ground, whose top face is at y =
        /// 0. The rival is placed 20 units ahead along +z, and several tests move the snail back
        /// here.
        /// </summary>
        private static readonly Vector3 MySpawn = new Vector3(0f, 0.5f, 0f);

        private static PhotonPlayer Me
        {
            get { return PhotonNetwork.player; }
        }

        private static Rewired.Player Input
        {
            get { return Rewired.ReInput.players.GetPlayer(0); }
        }

        private static SnailController Mine
        {
            // The local snail is picked by its IsMineCached flag and not by ownership lookup, so
            // this returns null until that snail has spawned. Each call searches the scene again.
            get { return Object.FindObjectsOfType<SnailController>().FirstOrDefault(s => s.IsMineCached); }
        }

        private static List<PhotonServer.SentMessage> Sent(string name)
        {
            // Filters every message the fake server has recorded by name, keeping the order in
            // which they were sent, so index 0 is the earliest.
            return PhotonServer.Sent.Where(m => m.Name == name).ToList();
        }

        /// <summary>
        /// Creates a new object at the given position and returns the requested component.
        /// Components that every GameObject already has, such as Transform, are reused rather than
        /// added, so Add&lt;Transform&gt; gives an empty object placed at that position.
        /// </summary>
        private static T Add<T>(string name, Vector3 position) where T : Component
        {
            var go = new GameObject(name);
            go.transform.position = position;
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>Both maps get a floor and a spawn manager that spawns the local snail at its start.</summary>
        private static void RegisterLevel(System.Action props)
        {
            // Both maps get the same layout, so the level is ready whichever of the two a match
            // loads.
            foreach (string map in new[] { "Garden", "Greenhouse" })
            {
                UnityHost.RegisterScene(map, () =>
                {
                    // The box is 1 unit tall and centred at y = -0.5, so its top face is at y = 0
                    // and a snail spawned at MySpawn starts resting on it.
                    Add<BoxCollider>("Ground", new Vector3(0f, -0.5f, 0f)).size = new Vector3(400f, 1f, 400f);
                    var spawner = new GameObject("SpawnManager");
                    // The spawner stays inactive while its private fields are set, because Unity
                    // holds back Awake and OnEnable on an inactive object until it is activated.
                    // SpawnManager therefore first runs with the prefab and spawn point already in
                    // place.
                    spawner.SetActive(false);
                    var spawnManager = spawner.AddComponent<SpawnManager>();
                    SetField(spawnManager, "_snailPrefab", Resources.Load<SnailController>("Snail"));
                    SetField(spawnManager, "_defaultSpawn", Add<Transform>("Spawn", MySpawn));
                    spawner.SetActive(true);
                    // Extra props run inside the same scene build, after the spawner has been
                    // activated, so each test can add its own objects to the level.
                    props?.Invoke();
                });
            }
        }

        /// <summary>From the boot into a started match against a rival, whose snail spawns facing ours.</summary>
        private static PhotonPlayer EnterBattle(System.Action props = null, System.Action inLobby = null)
        {
            MatchTests.BootToLobby();
            // The lobby hook runs before the level is registered and the room is entered, so a
            // changed loadout is already in place when the match spawns the local snail.
            inLobby?.Invoke();
            RegisterLevel(props);
            MatchTests.EnterMatchRoom();
            PhotonPlayer rival = MatchTests.AddRival("Rival");
            MatchTests.PlayMatch(rival);
            // The rival's snail starts 20 units ahead on +z and is turned 180 degrees about y, so
            // the two snails face each other across the origin.
            PhotonServer.Instantiate(rival, "Snail", new Vector3(0f, 0.5f, 20f), Quaternion.Euler(0f, 180f, 0f));
            // RunUntil stops as soon as the condition holds and otherwise gives up after 200
            // frames. The test only goes on once the local snail has a weapon and the rival is
            // registered in IdManager.
            Assert.True(UnityHost.RunUntil(() => Mine != null && Mine.Weapon != null && Remote(rival) != null, 200));
            // Five more frames give the spawned objects time to run their start-up code before the
            // caller asserts anything.
            UnityHost.RunFrames(5);
            return rival;
        }

        /// <summary>Turns the camera rig so the screen's centre is on the target, as the player's look input would.</summary>
        private static void LookAt(Transform target)
        {
            CameraStateController cam = Mine.Cam;
            // Only the rotation of the camera is set; its position is left as it is, so the view
            // points along the line from the camera to the target.
            cam.transform.rotation = Quaternion.LookRotation(target.position - cam.transform.position);
            // Ten frames give the aim and any lock-on logic time to react to the new view
            // direction.
            UnityHost.RunFrames(10);
        }

        private static void Press(SkyVuInput.Options button)
        {
            // The button is held for two frames and then released for one frame, so code that
            // reacts on press and code that reacts on release each see one change.
            Input.SetButton((int)button, true);
            UnityHost.RunFrames(2);
            Input.SetButton((int)button, false);
            UnityHost.RunFrames(1);
        }

        private static string Text(string hudPath)
        {
            // Looks up a child of the HUD root by its slash-separated path and reads its
            // TextMeshPro text. A wrong path makes Find return null, and the GetComponent call
            // then throws.
            return GameModeUIManager.Instance.transform.Find(hudPath).GetComponent<TextMeshProUGUI>().text;
        }

        private static SnailController Remote(PhotonPlayer owner)
        {
            // IdManager maps a Photon player to the object registered for them. The cast returns
            // null when that object is not a SnailController.
            return IdManager.GetPlayer(owner) as SnailController;
        }

        [Fact]
        public void BattleSnailsAreSetUpAsLocalOrRemoteWithTheLoadoutsWeapon()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            PhotonPlayer rival = EnterBattle();
            SnailController mine = Mine, theirs = Remote(rival);

            // The local snail is renamed with a LocalPlayer_ prefix and put on the Ally layer. The
            // remote snail below gets a RemotePlayer_ prefix, the Enemy layer, no camera and no
            // movement component.
            Assert.Equal("LocalPlayer_" + Me.NickName, mine.gameObject.name);
            Assert.Equal(LayerMask.NameToLayer("Ally"), mine.gameObject.layer);
            Assert.NotNull(mine.Cam);
            Assert.IsType<CannonWeapon>(mine.Weapon);
            // With the loadout unchanged the weapon is the cannon. Its profile id ties the weapon
            // to the item the loadout chose.
            Assert.Equal("weapon_cannon", mine.Weapon.Profile.GameItemId);
            Assert.True(UITouchControlsManager.Instance.transform.Find("FireButton").gameObject.activeSelf);
            Assert.Same(mine, IdManager.GetPlayer(Me));
            // The HUD starts at full health of 100 and a magazine of 6 shots. The firing test
            // below counts down from these values.
            Assert.Equal("100", Text("HealthBar/Value"));
            Assert.Equal("6", Text("WeaponDisplay/ShotsRemaining"));

            Assert.Equal("RemotePlayer_Rival", theirs.gameObject.name);
            Assert.Equal(LayerMask.NameToLayer("Enemy"), theirs.gameObject.layer);
            Assert.Null(theirs.Cam);
            Assert.True(theirs.Movable == null);
            TextMeshProUGUI tag = theirs.transform.Find("RemoteChildren/NameTag").GetComponent<TextMeshProUGUI>();
            Assert.Equal("Rival", tag.text);
            // The rival's name tag takes the opponent team colour, which separates it from an
            // ally's tag.
            Assert.Equal(Constants.TeamConstants.OpponentColor, tag.color);
            Assert.IsType<CannonWeapon>(theirs.Weapon);
        }

        [Fact]
        public void TheSnailDrivesTurnsAndJumpsFromInputAndRemoteSnailsFollowTheirOwnersSync()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            PhotonPlayer rival = EnterBattle();
            SnailController mine = Mine, theirs = Remote(rival);
            Vector3 start = mine.transform.position;
            Quaternion heading = mine.transform.rotation;

            // Holding the vertical axis at 1 for 20 frames drives the snail forward, starting
            // along +z. While it moves, the aim accuracy shown on the HUD has to drop below 0.5.
            Input.SetAxis((int)SkyVuInput.Options.Vertical, 1f);
            UnityHost.RunFrames(20);
            Input.SetAxis((int)SkyVuInput.Options.Vertical, 0f);
            Assert.True(GameModeUIManager.Accuracy < 0.5f);
            Input.SetAxis((int)SkyVuInput.Options.Horizontal, 1f);
            UnityHost.RunFrames(10);
            Input.SetAxis((int)SkyVuInput.Options.Horizontal, 0f);
            UnityHost.RunFrames(20);
            // The dot product with +z measures only the forward part of the movement, so the
            // sideways drift from the 10 turning frames does not count toward the 3 units.
            Assert.True(Vector3.Dot(mine.transform.position - start, Vector3.forward) > 3f);
            Assert.True(Quaternion.Angle(heading, mine.transform.rotation) > 5f);

            float ground = mine.transform.position.y;
            // Jump is held for three frames, after which the snail must be more than half a unit
            // above its starting height. It then has up to 100 frames to land back within 0.05 of
            // that height.
            Input.SetButton((int)SkyVuInput.Options.Jump, true);
            UnityHost.RunFrames(3);
            Input.SetButton((int)SkyVuInput.Options.Jump, false);
            Assert.True(mine.transform.position.y > ground + 0.5f);
            Assert.True(UnityHost.RunUntil(() => Mathf.Abs(mine.transform.position.y - ground) < 0.05f, 100));
            // Once the snail has stopped and landed, accuracy must climb back to exactly 1 within
            // 40 frames.
            Assert.True(UnityHost.RunUntil(() => GameModeUIManager.Accuracy == 1f, 40));

            // Element 1 of the last serialized stream for our view is compared with the snail's
            // position, so the position is the second value written.
            Assert.Equal(mine.transform.position, (Vector3)PhotonServer.LastSerialized(mine.photonView.viewID)[1]);
            var sent = new Vector3(4f, 0.5f, 21f);
            // The values after the view id are health, position and three rotations. The health
            // bar test below shows the first one drives the remote health bar.
            PhotonServer.SendSerializedView(rival, theirs.photonView.viewID, 100f, sent, Quaternion.identity, Quaternion.identity, Quaternion.identity);
            UnityHost.RunFrames(30);
            // Thirty frames are allowed for the remote snail to move to the synced position,
            // within 0.1 units.
            Assert.True(Vector3.Distance(sent, theirs.transform.position) < 0.1f);
        }

        [Fact]
        public void FiringSpendsTheMagazineThroughPhotonAndReloadsWhenEmptyOrAsked()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            EnterBattle();
            // The CantFire child of the reload timer is treated as the sign that a reload is
            // running: it shows when a reload starts and hides when it ends.
            GameObject cantFire = GameModeUIManager.Instance.ReloadTimer.transform.Find("CantFire").gameObject;

            Press(SkyVuInput.Options.Fire);
            // A shot is sent as a Photon Instantiate of a CannonBall, not as a local-only spawn,
            // and it lowers the magazine display from 6 to 5.
            Assert.Single(PhotonServer.Sent, m => m.Kind == "Instantiate" && m.Name == "CannonBall");
            Assert.Equal("5", Text("WeaponDisplay/ShotsRemaining"));

            // A manual reload with 5 of 6 shots left still starts the reload timer. Within 60
            // frames the magazine is back to 6.
            Press(SkyVuInput.Options.Reload);
            Assert.True(cantFire.activeSelf);
            Assert.True(UnityHost.RunUntil(() => !cantFire.activeSelf, 60));
            Assert.Equal("6", Text("WeaponDisplay/ShotsRemaining"));

            // Fire is held until the reload indicator shows, which happens once the 6-shot
            // magazine is empty. Counting the one shot fired earlier, that gives 1 + 6 = 7
            // CannonBall instantiations.
            Input.SetButton((int)SkyVuInput.Options.Fire, true);
            Assert.True(UnityHost.RunUntil(() => cantFire.activeSelf, 200));
            Input.SetButton((int)SkyVuInput.Options.Fire, false);
            Assert.Equal(7, PhotonServer.Sent.Count(m => m.Kind == "Instantiate" && m.Name == "CannonBall"));
            Assert.Equal("0", Text("WeaponDisplay/ShotsRemaining"));
            // An empty magazine reloads by itself within 60 frames, without the Reload button
            // being pressed.
            Assert.True(UnityHost.RunUntil(() => !cantFire.activeSelf, 60));
            Assert.Equal("6", Text("WeaponDisplay/ShotsRemaining"));
        }

        [Fact]
        public void AnAimedCannonballStrikesTheRivalsShellForFullDamageOnceThroughItsOwner()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            PhotonPlayer rival = EnterBattle();
            SnailController theirs = Remote(rival);
            // The rival's snail is moved to z = 20.9, 0.9 units behind its spawn, and kept at
            // health 100 before the camera is aimed at it.
            PhotonServer.SendSerializedView(rival, theirs.photonView.viewID, 100f, new Vector3(0f, 0.5f, 20.9f), Quaternion.identity, Quaternion.identity, Quaternion.identity);
            LookAt(theirs.transform);

            Press(SkyVuInput.Options.Fire);

            // Thirty more frames after the first DamagedRPC make sure the one cannonball does not
            // produce a second hit.
            Assert.True(UnityHost.RunUntil(() => Sent("DamagedRPC").Count > 0, 100));
            UnityHost.RunFrames(30);
            // The hit is sent only to the rival, who owns the struck snail. Parameter 0 is the
            // damage, 25 for the cannon, and parameter 1 is the shooter.
            PhotonServer.SentMessage hit = Assert.Single(Sent("DamagedRPC"));
            Assert.Equal(rival, hit.TargetPlayer);
            Assert.Equal(Me, hit.Parameters[1]);
            Assert.Equal(25f, (float)hit.Parameters[0]);
            // The shot is counted in the shooter's match statistics, found by nickname.
            Assert.Equal(1, PlayerInfoManager.Instance.GetPlayerInfoByName(Me.NickName).shots);
        }

        [Fact]
        public void MissilesFireOnlyWithALockAndTheLockedSnailIsWarned()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            // The lobby hook equips the missile launcher before the room is entered, so this snail
            // spawns with a MissileWeapon.
            PhotonPlayer rival = EnterBattle(inLobby: () => EquipmentManager.Loadout.TrySet(ProfileManager.Instance.GetWeaponProfile("weapon_missile_launcher"), true));
            SnailController mine = Mine, theirs = Remote(rival);
            Assert.IsType<MissileWeapon>(mine.Weapon);

            // Without a lock, pressing fire must send no HomingMissile instantiate at all.
            Press(SkyVuInput.Options.Fire);
            Assert.DoesNotContain(PhotonServer.Sent, m => m.Kind == "Instantiate" && m.Name == "HomingMissile");

            LookAt(theirs.transform);
            // Aiming at the rival has to produce a lock within 60 frames. The lock sends exactly
            // one LockedOnUpdatedRPC, only to the rival, with true as its second parameter.
            Assert.True(UnityHost.RunUntil(() => mine.Cam.HasLock, 60));
            PhotonServer.SentMessage warning = Assert.Single(Sent("LockedOnUpdatedRPC"));
            Assert.Equal(rival, warning.TargetPlayer);
            Assert.Equal(true, warning.Parameters[1]);
            Press(SkyVuInput.Options.Fire);
            Assert.Contains(PhotonServer.Sent, m => m.Kind == "Instantiate" && m.Name == "HomingMissile");

            GameObject lockedOnYou = GameModeUIManager.Instance.LockIndicator.transform.Find("LockedOnYou").gameObject;
            Assert.False(lockedOnYou.activeSelf);
            // Here the rival sends the same RPC to our snail, which must turn on the LockedOnYou
            // warning on our HUD after one frame.
            PhotonServer.SendRpc(rival, mine.photonView.viewID, "LockedOnUpdatedRPC", rival, true);
            UnityHost.RunFrames(1);
            Assert.True(lockedOnYou.activeSelf);
        }

        [Fact]
        public void ALockedMissileTurnsAfterARivalThatMovesSidewaysAndHitsIt()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            PhotonPlayer rival = EnterBattle(inLobby: () => EquipmentManager.Loadout.TrySet(ProfileManager.Instance.GetWeaponProfile("weapon_missile_launcher"), true));
            SnailController mine = Mine, theirs = Remote(rival);
            LookAt(theirs.transform);
            Assert.True(UnityHost.RunUntil(() => mine.Cam.HasLock, 60));

            Press(SkyVuInput.Options.Fire);
            Vector3 position = theirs.transform.position;
            // Each frame the rival slides 0.3 units along +x, so it reaches the 12-unit cap after
            // 40 frames. The loop stops at the first DamagedRPC or after 100 frames.
            for (int frame = 0; frame < 100 && Sent("DamagedRPC").Count == 0; frame++)
            {
                position.x = Mathf.Min(position.x + 0.3f, 12f);
                PhotonServer.SendSerializedView(rival, theirs.photonView.viewID, 100f, position, Quaternion.identity, Quaternion.identity, Quaternion.identity);
                UnityHost.RunFrames(1);
            }

            PhotonServer.SentMessage hit = Assert.Single(Sent("DamagedRPC"));
            Assert.Equal(rival, hit.TargetPlayer);
            // A missile hit deals 45 damage, compared with 25 for a cannonball.
            Assert.Equal(45f, (float)hit.Parameters[0]);
        }

        [Fact]
        public void HitsAreCappedAtTheHealthLeftAndAKilledSnailRespawnsWithFullHealthAfterTheDeathCamera()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            PhotonPlayer rival = EnterBattle();
            SnailController mine = Mine;
            Health health = mine.health;
            int changes = 0;
            // Counts HealthChanged events, so the test can check that a single hit raises exactly
            // one event.
            health.HealthChanged += h => changes++;
            Vector3 hitPoint = mine.transform.position + Vector3.forward;

            // The RPC parameters are damage, attacker and hit point. The hit point one unit ahead
            // of the snail gives the hit indicator a direction.
            PhotonServer.SendRpc(rival, mine.photonView.viewID, "DamagedRPC", 30f, rival, hitPoint);
            UnityHost.RunFrames(1);
            Assert.Equal(1, changes);
            // The 30 damage takes health from 100 to 70. The HUD value, the floating -30 text, the
            // screen flash, one hit-indicator child, and the damage reported back to the attacker
            // and to the hit record all show it.
            Assert.Equal("70", Text("HealthBar/Value"));
            Assert.Equal("-30", GameModeUIManager.Instance.transform.Find("FloatingText").GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.True(GameModeUIManager.Instance.transform.Find("ScreenFlash").GetComponent<Image>().color.a > 0f);
            Assert.Equal(1, GameModeUIManager.Instance.HitIndicator.transform.childCount);
            Assert.Equal(30f, Sent("DisplayDamageByDamager").Single().Parameters[0]);
            Assert.Equal(30, Sent("RpcRecordHit").Single().Parameters[2]);

            // A hit of 500 is larger than the 70 left, so the reported damage (the second
            // DisplayDamageByDamager) is capped at 70 rather than 500.
            PhotonServer.SendRpc(rival, mine.photonView.viewID, "DamagedRPC", 500f, rival, hitPoint);
            UnityHost.RunFrames(1);
            Assert.True(health.IsDead);
            Assert.Equal(70f, Sent("DisplayDamageByDamager")[1].Parameters[0]);
            // One death sends one kill message and one respawn request, adds one kill-feed entry,
            // and turns off movement input while the death camera runs.
            Assert.Single(Sent("SendPlayerKilledRPC"));
            Assert.Single(Sent("RPCRespawn"));
            Assert.Equal(1, GameModeUIManager.Instance.transform.Find("KillFeed").childCount);
            Assert.False(GameManager.AcceptMovementInput);

            // Up to 300 frames are allowed for the death camera to finish, health to refill and
            // movement input to come back.
            Assert.True(UnityHost.RunUntil(() => health.IsAtMaxHealth && GameManager.AcceptMovementInput, 300));
            // The test expects a hit right after the respawn to leave health full.
            PhotonServer.SendRpc(rival, mine.photonView.viewID, "DamagedRPC", 30f, rival, hitPoint);
            UnityHost.RunFrames(1);
            Assert.True(health.IsAtMaxHealth);
        }

        [Fact]
        public void AHitPausesRegenAgainAfterTheSnailDiedDuringARegenDelay()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            PhotonPlayer rival = EnterBattle();
            Health health = Mine.health;
            DamageableController damageable = Mine.GetComponent<DamageableController>();
            Vector3 hitPoint = Mine.transform.position + Vector3.forward;
            // Both hits are sent before any frame runs: 30 damage starts the regen delay, and 500
            // kills the snail within that same delay.
            PhotonServer.SendRpc(rival, Mine.photonView.viewID, "DamagedRPC", 30f, rival, hitPoint);
            PhotonServer.SendRpc(rival, Mine.photonView.viewID, "DamagedRPC", 500f, rival, hitPoint);
            UnityHost.RunFrames(1);
            Assert.True(health.IsDead);
            Assert.True(UnityHost.RunUntil(() => health.IsAtMaxHealth && GameManager.AcceptMovementInput, 300));
            UnityHost.RunFrames(2);
            // The test waits for the DamageableController to be enabled again, so the next hit is
            // one the snail can take.
            Assert.True(UnityHost.RunUntil(() => damageable.enabled, 300));

            PhotonServer.SendRpc(rival, Mine.photonView.viewID, "DamagedRPC", 30f, rival, hitPoint);
            // Sixty frames after a new 30-damage hit, the HUD still has to show 70, so regen must
            // not have started yet.
            UnityHost.RunFrames(60);
            Assert.Equal("70", Text("HealthBar/Value"));
        }

        [Fact]
        public void ARemoteSnailWhoseOwnerLeftBeforeTheMatchStartsIsNotSetUpWhenItStarts()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            MatchTests.BootToLobby();
            RegisterLevel(null);
            MatchTests.EnterMatchRoom();
            PhotonPlayer leaver = MatchTests.AddRival("Leaver");
            // The leaver's snail is created before the rival joins. With the leaver, the rival and
            // ourselves in the room, the match has not started three frames later.
            PhotonServer.Instantiate(leaver, "Snail", new Vector3(5f, 0.5f, 20f), Quaternion.identity);
            PhotonPlayer rival = MatchTests.AddRival("Rival");
            PhotonServer.Instantiate(rival, "Snail", new Vector3(0f, 0.5f, 20f), Quaternion.identity);
            UnityHost.RunFrames(3);
            Assert.False(GameManager.Instance.GameMode.MatchHasStarted);
            // Once the leaver is removed, the match must start within 1000 frames. The rival's
            // snail, which was created before the start, must then be set up as an enemy with an
            // opponent-coloured health bar.
            PhotonServer.RemovePlayer(leaver);
            UnityHost.RunFrames(3);

            Assert.True(UnityHost.RunUntil(() => GameManager.Instance.GameMode.MatchHasStarted, 1000));
            UnityHost.RunFrames(1);
            Assert.Equal(LayerMask.NameToLayer("Enemy"), Remote(rival).gameObject.layer);
            Assert.Equal(Constants.TeamConstants.OpponentColor, Remote(rival).transform.Find("HealthBar/Fill").GetComponent<Image>().color);
        }

        [Fact]
        public void AnObjectPlacedOnTheWeaponsPivotSitsAtTheOffset()
        {
            // Only a prefab instance is used here; it runs without RunInFreshProgram and without
            // any match.
            WeaponAimManager aim = Object.Instantiate(Resources.Load<GameObject>("Cannon")).GetComponent<WeaponAimManager>();
            aim.transform.position = new Vector3(1f, 2f, 3f);
            Transform sniperCam = Add<Transform>("SniperCam", new Vector3(20f, 0f, 0f));
            aim.PositionOnPivot(sniperCam, new Vector3(0f, 0.5f, 0.2f));
            Assert.Same(aim.transform, sniperCam.parent);
            // The expected world position is the pivot plus the offset, (1, 2, 3) + (0, 0.5, 0.2)
            // = (1, 2.5, 3.2). Because the camera started at x = 20, an equal result shows it was
            // moved onto the weapon and parented to it.
            Assert.Equal(new Vector3(1f, 2.5f, 3.2f), sniperCam.position);
        }

        [Fact]
        public void ASnailThatLeavesTheLevelIsKilled()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            EnterBattle(() =>
            {
                // The trigger is 20 units tall and centred at y = -50, so it covers y from -60 to
                // -40, far below the ground.
                BoxCollider outOfBounds = Add<BoxCollider>("OutOfBounds", new Vector3(0f, -50f, 0f));
                outOfBounds.size = new Vector3(400f, 20f, 400f);
                outOfBounds.isTrigger = true;
                outOfBounds.gameObject.AddComponent<OOBKillCollider>();
            });

            // Placing the snail straight into the trigger stands in for a fall. Two frames are
            // enough for it to die and request one respawn.
            Mine.transform.position = new Vector3(0f, -50f, 0f);
            UnityHost.RunFrames(2);

            Assert.True(Mine.health.IsDead);
            Assert.Single(Sent("RPCRespawn"));
        }

        [Fact]
        public void TheCameraFollowsTheSnailZoomsTogglesFirstPersonAndTakesItsSensitivityFromPlayerPrefs()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            EnterBattle();
            SnailController mine = Mine;
            CameraStateController cam = mine.Cam;
            Assert.IsType<NoClippingOrbitCameraController>(cam.CurrentMode);
            Assert.Equal(mine.OrbitCamPosition.position, cam.transform.position);
            // The orbit camera starts 8 units from its target, checked to 3 decimal places. One
            // zoom input over 3 frames brings that down to 5.
            Assert.Equal(8f, Vector3.Distance(cam.transform.position, cam.CurrentMode.transform.position), 3);

            Input.SetAxis((int)SkyVuInput.Options.Zoom, 1f);
            UnityHost.RunFrames(3);
            Input.SetAxis((int)SkyVuInput.Options.Zoom, 0f);
            UnityHost.RunFrames(5);
            Assert.Equal(5f, Vector3.Distance(cam.transform.position, cam.CurrentMode.transform.position), 3);

            // Sensitivity is saved under the key for the Sensitivity setting just before the look
            // input. One frame of CameraHorizontal at 1 then turns the yaw by 3 degrees, the saved
            // value times the axis.
            PlayerPrefsManager.SaveValue(Constants.PlayerPrefConstants.GameSettings.Sensitivity.ToString(), 3f);
            float yaw = cam.transform.eulerAngles.y;
            Input.SetAxis((int)SkyVuInput.Options.CameraHorizontal, 1f);
            UnityHost.RunFrames(1);
            Input.SetAxis((int)SkyVuInput.Options.CameraHorizontal, 0f);
            Assert.Equal(3f, cam.transform.eulerAngles.y - yaw, 3);

            // Toggling first person switches to the sniper camera, which narrows its field of view
            // to 40 within 20 frames and hides every renderer of the snail.
            Press(SkyVuInput.Options.Toggle1stPerson);
            Assert.Equal(CameraStateController.AimMode.FirstPerson, cam.CurrentAimMode);
            Assert.IsType<SniperModeCameraController>(cam.CurrentMode);
            UnityHost.RunFrames(20);
            Assert.Equal(40f, cam.CurrentMode.Camera.fieldOfView, 3);
            Assert.All(mine.renderers, r => Assert.False(r.enabled));

            // Setting the aim-mode type directly, without input, must switch the current mode to
            // the confined sniper controller.
            cam.CurrentAimModeType = CameraStateController.AimModeType.Confined;
            Assert.IsType<ConfinedSniperModeCameraController>(cam.CurrentMode);
        }

        [Fact]
        public void BlastDoorsOpenForANearSnailAndTheSkyFollowsTheMatchClock()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            BlastDoorController door = null;
            Borodar.FarlandSkies.LowPoly.SkyboxDayNightCycle sky = null;
            EnterBattle(() =>
            {
                var doors = new GameObject("BlastDoors");
                // The doors stay inactive while their manager's fields are set, the same as the
                // spawner in RegisterLevel. The one door is used as both left and right door.
                doors.SetActive(false);
                doors.transform.position = new Vector3(0f, 0f, -40f);
                door = Add<BlastDoorController>("Door", Vector3.zero);
                door.transform.SetParent(doors.transform, false);
                SetField(door, "_openPosition", new Vector3(5f, 0f, 0f));
                var manager = doors.AddComponent<BlastDoorManager>();
                SetField(manager, "_leftDoor", door);
                SetField(manager, "_rightDoor", door);
                SetField(manager, "_movementCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
                SetField(manager, "_audio", doors.AddComponent<AudioSource>());
                // Only objects on the Ally or Enemy layers can open the doors. Our snail is on
                // Ally, so it counts.
                SetField(manager, "_triggerableLayer", (LayerMask)LayerMask.GetMask("Ally", "Enemy"));
                SetField(manager, "_doorSpeed", 10f);
                doors.SetActive(true);

                sky = Add<Borodar.FarlandSkies.LowPoly.SkyboxDayNightCycle>("Sky", Vector3.zero);
                var daylight = new GameObject("Daylight");
                daylight.SetActive(false);
                SetField(daylight.AddComponent<DaylightController>(), "_dayModeRange", new RangedFloat { minValue = 20f, maxValue = 80f });
                daylight.SetActive(true);
            });

            Assert.Equal(Vector3.zero, door.transform.localPosition);
            // With the doors at z = -40, placing the snail at z = -30 puts it 10 units away, and
            // the door must reach its open offset within 20 frames. Moving back to spawn, 40 units
            // away, closes it again.
            Mine.transform.position = new Vector3(0f, 0.5f, -30f);
            UnityHost.RunFrames(20);
            Assert.Equal(new Vector3(5f, 0f, 0f), door.transform.localPosition);
            Mine.transform.position = MySpawn;
            UnityHost.RunFrames(20);
            Assert.Equal(Vector3.zero, door.transform.localPosition);

            GameMode mode = GameManager.Instance.GameMode;
            // The match time left is start time plus length minus the current Photon time.
            float left = (float)(mode.MatchStartTime + mode.MatchLength - PhotonNetwork.time);
            // The sky's time of day goes linearly across the 20 to 80 day range as the match runs.
            // At the halfway point the expected value is 20 + 60 × 0.5 = 50, compared to one
            // decimal place.
            Assert.Equal(20f + 60f * (mode.MatchLength - left) / mode.MatchLength, sky.TimeOfDay, 1);
        }

        [Fact]
        public void TheHubSpawnsThePlayersSnailAndShowsTheOtherPlayersByName()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            Transform start = null;
            TextMeshPro hologramName = null;
            UnityHost.RegisterScene("Lobby", () =>
            {
                start = Add<Transform>("Start", new Vector3(3f, 0.5f, 3f));
                Add<BoxCollider>("Ground", new Vector3(0f, -0.5f, 0f)).size = new Vector3(100f, 1f, 100f);
                var spawner = new GameObject("SpawnManager");
                spawner.SetActive(false);
                var spawnManager = spawner.AddComponent<SpawnManager>();
                SetField(spawnManager, "_snailPrefab", Resources.Load<SnailController>("Snail"));
                // The spawner here does not spawn on start. The snail is expected at the hub's own
                // starting point instead, which the test checks below.
                SetField(spawnManager, "_spawnOnStart", false);
                var hub = new GameObject("Hub");
                hub.SetActive(false);
                SetField(hub.AddComponent<LobbyManager>(), "_startingSpawnPoint", start);
                var hologram = Add<UIHologramMember>("Hologram", Vector3.zero);
                hologramName = Add<TextMeshPro>("Name", Vector3.zero);
                SetField(hologram, "_hologram", Add<Transform>("Model", Vector3.zero).gameObject);
                SetField(hologram, "_nametag", hologramName);
                SetField(hub.AddComponent<UIHologramMembersList>(), "_holograms", new List<UIHologramMember> { hologram });
                spawner.SetActive(true);
                hub.SetActive(true);
            });
            // The boot scene is registered and loaded directly, so this test runs the full
            // start-up into the hub instead of using EnterBattle. It allows up to 4000 frames.
            UnityHost.RegisterScene(Example.BootScene.Name, Example.BootScene.Build);
            UnityEngine.SceneManagement.SceneManager.LoadScene(Example.BootScene.Name);
            Assert.True(UnityHost.RunUntil(() => Mine != null && Mine.renderers != null, 4000));

            Assert.Single(PhotonServer.Sent, m => m.Kind == "Instantiate" && m.Name == "Snail");
            Assert.Equal(start.position, Mine.transform.position);
            // A hub snail has no health component. Our own snail's lobby name label stays empty.
            Assert.True(Mine.health == null);
            Assert.Equal(string.Empty, Mine.transform.Find("LobbyPlayerInfo/Name").GetComponent<TextMeshProUGUI>().text);

            // A second player joining with a snail fills the one hologram's name and that snail's
            // name label. When the player leaves, the hologram's name object is hidden.
            PhotonPlayer other = PhotonServer.AddPlayer("Other");
            PhotonServer.Instantiate(other, "Snail", new Vector3(0f, 0.5f, 5f), Quaternion.identity);
            UnityHost.RunFrames(3);
            Assert.Equal("Other", hologramName.text);
            Assert.Equal("Other", Remote(other).transform.Find("LobbyPlayerInfo/Name").GetComponent<TextMeshProUGUI>().text);
            PhotonServer.RemovePlayer(other);
            UnityHost.RunFrames(3);
            Assert.False(hologramName.gameObject.activeSelf);
        }

        [Fact]
        public void BillboardsTurnToFaceTheCameraFromEverySide()
        {
            var cam = Add<Camera>("Camera", new Vector3(0f, 2f, 0f));
            cam.tag = "MainCamera";
            // The four boards sit in front of, beside, behind and diagonally from the camera, all
            // at the camera's height.
            var boards = new[] { new Vector3(0f, 2f, 10f), new Vector3(10f, 2f, 0f), new Vector3(0f, 2f, -10f), new Vector3(-7f, 2f, 7f) }
                .Select(p => Add<BillboardController>("Board", p)).ToList();
            UnityHost.RunFrames(2);
            // Each board's forward axis must point along the direction from the camera to the
            // board, within one degree.
            Assert.All(boards, b => Assert.True(Vector3.Angle(b.transform.forward, b.transform.position - cam.transform.position) < 1f));
        }

        [Fact]
        public void TheTrajectoryPreviewFindsWhereAShotLandsAndShowsOnlyWhenAsked()
        {
            Add<BoxCollider>("Ground", new Vector3(0f, -0.5f, 0f)).size = new Vector3(100f, 1f, 100f);
            var preview = Add<TrajectoryController>("Preview", new Vector3(0f, 2f, 0f));
            LineRenderer line = preview.gameObject.AddComponent<LineRenderer>();
            preview.InitialForce = 10f;
            // ~0 sets every bit of the layer mask, so any collider, including the ground, counts
            // as a target.
            preview.SetTargetableLayers(~0);
            UnityHost.RunFrames(2);

            Assert.True(preview.TargetDetected);
            // The shot should land on the ground's top face at y = 0.
            Assert.Equal(0f, preview.TargetPosition.y, 2);
            // The expected landing distance is the flat-launch range v × sqrt(2h / g): 10 × sqrt(2
            // × 2 / 9.81) ≈ 6.39, checked to zero decimal places.
            Assert.Equal(10f * Mathf.Sqrt(2f * 2f / 9.81f), preview.TargetPosition.z, 0);
            Assert.Equal(preview.TrajectoryPoints.Length, line.positionCount);
            // The line renderer gets one position per trajectory point but stays disabled until
            // Displaying is set, and is then enabled within one frame.
            Assert.False(line.enabled);
            preview.Displaying = true;
            UnityHost.RunFrames(1);
            Assert.True(line.enabled);
        }

        [Fact]
        public void AShotDrawsATracerAlongItsFlightThatFadesAway()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            EnterBattle();
            Press(SkyVuInput.Options.Fire);
            UnityHost.RunFrames(5);
            // Five frames after firing, the shot's tracer must already span more than one unit
            // between its first and last points. It then has to destroy itself within 1000 frames.
            TracerController tracer = Object.FindObjectOfType<TracerController>();
            LineRenderer line = tracer.GetComponent<LineRenderer>();
            Assert.True(line.positionCount >= 2);
            Assert.True(Vector3.Distance(line.GetPosition(0), line.GetPosition(line.positionCount - 1)) > 1f);
            Assert.True(UnityHost.RunUntil(() => tracer == null, 1000));
        }

        [Fact]
        public void TheHudAndWorldHealthBarsFollowHealth()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            PhotonPlayer rival = EnterBattle();
            SnailController mine = Mine, theirs = Remote(rival);

            PhotonServer.SendRpc(rival, mine.photonView.viewID, "DamagedRPC", 50f, rival, mine.transform.position);
            UnityHost.RunFrames(1);
            Image radial = GameModeUIManager.Instance.transform.Find("HealthBar/Fill").GetComponent<Image>();
            // After 50 of 100 health is lost, the radial HUD fill is half of its full-health
            // amount of 0.2398, and the fill turns to the colour (1, 0.8, 0) shown here.
            Assert.Equal(0.5f * 0.2398f, radial.fillAmount, 4);
            Assert.Equal(new Color(1f, 0.8f, 0f, 1f), radial.color);

            RectTransform fill = (RectTransform)theirs.transform.Find("HealthBar/Fill");
            Assert.Equal(Constants.TeamConstants.OpponentColor, fill.GetComponent<Image>().color);
            // The rival's world health bar is 100 wide at full health. A synced health of 25 has
            // to shrink it to 32.5 within two frames.
            Assert.Equal(100f, fill.sizeDelta.x, 2);
            PhotonServer.SendSerializedView(rival, theirs.photonView.viewID, 25f, theirs.transform.position, Quaternion.identity, Quaternion.identity, Quaternion.identity);
            UnityHost.RunFrames(2);
            Assert.Equal(32.5f, fill.sizeDelta.x, 2);
        }

        [Fact]
        public void SecurityCamerasTurnToFollowTheSnails()
        {
            if (RunInFreshProgram())
            {
                return;
            }
            SecurityCameraFollowsLocalSnail local = null;
            SecurityCameraFollowsSnails shared = null;
            EnterBattle(() =>
            {
                local = Add<SecurityCameraFollowsLocalSnail>("LocalCam", new Vector3(10f, 5f, 0f));
                shared = Add<SecurityCameraFollowsSnails>("SharedCam", new Vector3(-10f, 5f, 10f));
                foreach (MonoBehaviour cam in new MonoBehaviour[] { local, shared })
                {
                    // Both cameras can turn through ±90 degrees on x and ±180 on y at 180 degrees
                    // a second, so no target around them is out of reach.
                    SetField(cam, "_minAngle", new Vector2(-90f, -180f));
                    SetField(cam, "_maxAngle", new Vector2(90f, 180f));
                    SetField(cam, "_rotateSpeed", 180f);
                }
                // The shared camera keeps each target only for 0.1 to 0.2 seconds before it can
                // pick another.
                SetField(shared, "_minTrackTime", 0.1f);
                SetField(shared, "_maxTrackTime", 0.2f);
            });
            // Measures in degrees how far a camera's forward axis is from pointing at a target.
            System.Func<Component, Transform, float> offAim = (cam, target) => Vector3.Angle(cam.transform.forward, target.position - cam.transform.position);

            Assert.True(UnityHost.RunUntil(() => offAim(local, Mine.transform) < 1f, 200));
            SnailController[] snails = Object.FindObjectsOfType<SnailController>();
            // The shared camera only has to face one of the snails in the scene, checked within
            // one degree and up to 400 frames, because the test does not know which snail it
            // picks.
            Assert.True(UnityHost.RunUntil(() => snails.Any(s => offAim(shared, s.transform) < 1f), 400));
        }
    }
}

/*
 * Plays online races end to end over PhotonNetwork, with PhotonStandIn supplying the remote
 * player, its car and its RPC. Join takes either race controller through nickname entry, room
 * creation, the rival's arrival and the countdown, and returns the rival's car. The tests then
 * check driving, coins, leaving and disconnects against the leaderboard and the Money total.
 */
using EVP;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class OnlineRaceTests : RaceFixture
    {
        /// <summary>
        /// Set by Join; RivalLeavingIsMarkedOnTheLeaderboard removes this player again.
        /// </summary>
        PhotonPlayer rival;

        // Enter, give the nickname, connect, make the room and fill it with a rival whose car arrives too.
        GameObject Join(dynamic race)
        {
            // dynamic lets the same steps drive both RaceControllerMultiplayer and
            // TimeTrialControllerMultiplayer through members they share by name.
            race.OnCarEnter();
            race.holder.OnStartButtonClick();
            Assert.Equal("Player", race.raceUI.nicknameField.text);
            race.raceUI.nicknameField.text = "Speedy";
            race.raceUI.enterNicknameButton.onClick.Invoke();
            Assert.Equal("Speedy", PhotonNetwork.player.customProperties["nickname"]);
            Assert.Equal("mp-7", PhotonNetwork.gameVersion);
            // After the nickname is entered it becomes a custom property of the local player, and
            // three frames later the player is in a two-player room.
            UnityHost.Frames(3);
            Assert.True(PhotonNetwork.inRoom && PhotonNetwork.room.maxPlayers == 2);
            // The rival's car is set up from these properties; the first test reads the number
            // RIVAL back from its tuning.
            Hashtable props = new Hashtable { { "player_car", 1 }, { "nickname", "Rival" },
                { "tuning_state", "0|0|0|0|0|0.5|0.5|1|RIVAL|0|0" } };
            rival = PhotonStandIn.AddRemotePlayer("Rival", props);
            UnityHost.Frame();
            // Once the rival fills the room, Money reads 1000 for a free race and 750 otherwise,
            // and the room is closed.
            Assert.Equal(race.info.free ? 1000 : 750, Money);
            Assert.False(PhotonNetwork.room.open);
            GameObject rivalCar = PhotonStandIn.InstantiateRemote(rival, "Cars/Car1", new Vector3(4, 0, 0), Quaternion.identity);
            UnityHost.Frame();
            // The countdown starts when the rival's car arrives. The rival's StartRace RPC after
            // it must leave starts at 1.
            Assert.Equal("2", race.raceUI.countDownText.text);
            Seconds(2);
            PhotonStandIn.ReceiveRPC(race.photonView, "StartRace", rival);
            UnityHost.Frame();
            Assert.Equal(1, starts);
            Assert.DoesNotContain("needs a connection", log.ToString());
            return rivalCar;
        }

        [Fact]
        public void OnlineRaceFillsTheRoomStartsOnceAndPaysTheWinner()
        {
            RaceControllerMultiplayer race = BuildRacePoint<RaceControllerMultiplayer>();
            race.waypoints = Route(null);
            GameObject rivalCar = Join(race);
            CarTuningController rivalTuning = rivalCar.GetComponent<CarTuningController>();
            // The rival's car takes its tuning from the rival's properties and has its input off.
            // The player races in a new car that is owned locally.
            Assert.True(rivalTuning.Number == "RIVAL" && rivalTuning.ColorIndex == 1 && !rivalCar.GetComponent<VehicleStandardInput>().enabled);
            Transform raceCar = world.GetPlayerCar();
            Assert.NotSame(playerCar.transform, raceCar);
            Assert.True(raceCar.GetComponent<PhotonView>().isMine && raceCar.GetComponent<VehicleStandardInput>().enabled);

            Drive(raceCar, race.waypoints);
            Assert.Equal("Speedy", Place(race.raceUI, 0).nameText.text);
            Assert.True(race.raceUI.successUI.activeSelf);
            Assert.Equal(1250, Money);

            // Exiting disconnects, destroys the race car and puts the player's own car back in the
            // world.
            race.raceUI.OnExitButtonClick();
            UnityHost.Frame();
            Assert.False(PhotonNetwork.connected);
            Assert.False(raceCar);
            Assert.Same(playerCar.transform, world.GetPlayerCar());
            Assert.Equal(new Vector3(0, 0, 160), playerCar.transform.position);
            NoExceptions();
        }

        [Fact]
        public void OnlineRaceWithoutASunStarts()
        {
            RaceControllerMultiplayer race = BuildRacePoint<RaceControllerMultiplayer>(false);
            race.waypoints = Route(null);
            Join(race);
            NoExceptions();
        }

        [Fact]
        public void RivalLeavingIsMarkedOnTheLeaderboard()
        {
            RaceControllerMultiplayer race = BuildRacePoint<RaceControllerMultiplayer>();
            race.waypoints = Route(null);
            Join(race);
            LeaderboardPlayerHolder second = Place(race.raceUI, 1);
            Assert.Equal("Rival", second.nameText.text);
            Assert.False(second.disconnectedImage.gameObject.activeSelf);
            // Removing the rival marks the second leaderboard row as disconnected within half a
            // second.
            PhotonStandIn.RemoveRemotePlayer(rival);
            Seconds(0.5f);
            Assert.True(second.disconnectedImage.gameObject.activeSelf);
            NoExceptions();
        }

        // A free race takes no fee.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CoinRaceCollectsCoinsAndPaysWhenTheTimeIsUp(bool free)
        {
            // With a fee of 250, Money is 750 after Join and still 750 after 4.5 seconds, because
            // nothing is paid before the raceTime of 5 ends. A second later the reward of 1500 is
            // added, giving 2250, or 2500 for a free race.
            TimeTrialControllerMultiplayer race = BuildRacePoint<TimeTrialControllerMultiplayer>();
            race.info.free = free;
            int fee = free ? 0 : 250;
            // As many places as coins: each coin takes one.
            race.coinsSpawnPoints = Points("CoinPlaces", null, new Vector3(0, 0, 10), new Vector3(0, 0, 20));
            // Both coins start hidden at the origin. After Join both are on and stand at the two
            // spawn points, whose z values of 10 and 20 add up to 30.
            race.coinsContainer = Points("Coins", null, Vector3.zero, Vector3.zero);
            foreach (Transform coin in race.coinsContainer)
                coin.gameObject.SetActive(false);
            race.staticCoin = Go("StaticCoin");
            race.staticCoin.SetActive(false);
            race.timerColorGradient = new Gradient();
            race.raceTime = 5;
            string shown = null;
            race.onRewardChanged.AddListener(v => shown = v);
            Join(race);
            Transform coin0 = race.coinsContainer.GetChild(0), coin1 = race.coinsContainer.GetChild(1);
            Assert.True(coin0.gameObject.activeSelf && coin1.gameObject.activeSelf && race.staticCoin.activeSelf);
            Assert.NotEqual(coin0.position, coin1.position);
            Assert.Equal(30f, coin0.position.z + coin1.position.z);
            Assert.Equal("SpeedyRival", Place(race.raceUI, 0).nameText.text + Place(race.raceUI, 1).nameText.text);

            // Taking coin 1 and the static coin raises the reward to 1500, as onRewardChanged
            // reports, and hides both; coin 0 stays.
            race.OnCoinCapture(1);
            race.OnStaticCoinCapture();
            Assert.Equal("1500", shown);
            Assert.False(coin1.gameObject.activeSelf || race.staticCoin.activeSelf);
            Assert.True(coin0.gameObject.activeSelf);
            Assert.StartsWith("00:0", race.raceUI.timerText.text);
            Seconds(4.5f);
            Assert.Equal(1000 - fee, Money);
            Seconds(1);
            Assert.Equal("1500", race.raceUI.rewardCostText.text);
            Assert.Equal(2500 - fee, Money);
            NoExceptions();
        }

        /// <summary>
        /// A matchmaker that joins the free-ride map as soon as it is told the connection is up,
        /// and ignores other events.
        /// </summary>
        class FreeRide : PhotonMatchmakerBehaviour
        {
            protected override void OnMatchmakerEvent<T>(MatchmakerEventType e, T arg)
            {
                if (e == MatchmakerEventType.CONNECTED)
                    JoinFreeRide(PhotonMatchmaker.FREE_RIDE_MAP);
            }
        }

        [Fact]
        public void FreeRideJoinsARoomOfItsMap()
        {
            Go("FreeRide").AddComponent<FreeRide>();
            PhotonNetwork.ConnectUsingSettings("1.0");
            UnityHost.Frames(3);
            Assert.Equal(PhotonMatchmaker.FREE_RIDE_MAP, PhotonNetwork.room.customProperties["room_map"]);
        }

        // Lost while waiting for the room: the race resets at once. Lost after the start: locked for its reset time.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LostConnectionEndsTheOnlineRace(bool started)
        {
            // In the not-started case, the start button and nickname steps run without OnCarEnter
            // and leave the player waiting in the room. After the drop, one frame is enough to put
            // the player's own car back with only one CarDataHolder left.
            RaceControllerMultiplayer race = BuildRacePoint<RaceControllerMultiplayer>();
            race.waypoints = Route(null);
            if (started)
                Join(race);
            else
            {
                race.holder.OnStartButtonClick();
                race.raceUI.enterNicknameButton.onClick.Invoke();
                UnityHost.Frames(3);
            }
            PhotonStandIn.DropConnection(DisconnectCause.DisconnectByServer);
            UnityHost.Frame();
            Assert.Same(playerCar.transform, world.GetPlayerCar());
            Assert.Single(Object.FindObjectsOfType<CarDataHolder>());
            race.OnCarEnter();
            Assert.Equal(!started, race.holder.startButton.activeSelf);
            Assert.Equal(started, race.holder.lockedObject.activeSelf);
            NoExceptions();
        }
    }
}

using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : HostTest
    {
        [Fact]
        public void FirstLaunchPreparesThePlayersData()
        {
            for (int id = 0; id < 3; id++)
            {
                GameObject car = new GameObject("Car" + id);
                car.AddComponent<CarDataHolder>().ID = id;
                UnityHost.RegisterAsset("Cars/Car" + id, car);
            }
            GameObject menu = new GameObject("Menu");
            menu.SetActive(false);
            MainMenuController controller = menu.AddComponent<MainMenuController>();
            controller.btnTryOurGames = new GameObject("TryOurGames");
            menu.SetActive(true);
            UnityHost.Frame();

            Assert.Equal(3, PlayerInfo.CarColors.Length);
            Assert.Equal(3, PlayerInfo.CarColorIndexes.Length);
            Assert.Equal(new[] { "PLAYER", "PLAYER", "PLAYER" }, PlayerInfo.CarNumbers);
            Assert.InRange(PlayerInfo.FirstLaunchDate, DateTime.Now.AddMinutes(-1).Ticks, DateTime.Now.Ticks);
            NoExceptions();
        }
    }
}

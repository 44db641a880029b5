/*
 * Runs the whole program twice from scripted console input and checks that the car picked in the
 * garage is the player's car in Level1, both in that run and in the next one. Console output is
 * captured while the runs execute, so the test can check the order of scenes and messages the
 * first run logs. It then checks that the run raised no exceptions.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class StartTests : HostTest
    {
        [Fact]
        public void TheCarChosenInTheGarageIsThePlayersCarInLevel1AndInTheNextRun()
        {
            // The real writer is kept and put back in the finally block, so a failing assertion
            // cannot leave Console redirected to the capture for later tests.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                // Each line of the script is one input for the program, and "quit" ends the run;
                // this first run goes from the menu into the garage, then into Level1, where it
                // switches the front light on.
                Program.Run(new StringReader("MainMenuController.OnBtnVk\nMainMenuController.OnBtnGarage\n30\nGarageController2.Next\nGarageController2.OnPlayButtonClick\n30\n"
                    + "GameController3.OnBtnFrontLight\n5\nquit\n"));
                Assert.True(PlayersCar().GetComponent<CarBehaviour>().FrontLightActive);
                // The second run skips the garage, so the car ID of 1 that PlayersCar asserts can
                // only come from the choice made in the first run.
                Program.Run(new StringReader("MainMenuController.OnBtnPlay\n30\n"));
                PlayersCar();
            }
            finally
            {
                Console.SetOut(console);
            }
            // Removing "\r" makes the Windows line endings in the capture match the "\n"
            // separators of the expected text.
            Assert.Contains("Scene loaded: Menu\nFlurry event: VK_BUTTON_PRESSED\nSocial Group Link not defined\nScene loaded: Preview\nScene loaded: Garage\nScene loaded: Level1\n", log.ToString().Replace("\r", ""));
            NoExceptions();
        }

        /// <summary>
        /// Asserts that Level1 is the active scene and that the stored car ID and the spawned car's
        /// own ID are both 1, then returns the car for further checks.
        /// </summary>
        static Transform PlayersCar()
        {
            Assert.Equal("Level1", SceneManager.GetActiveScene().name);
            Transform car = Object.FindObjectOfType<GameController3>().GetPlayerCar();
            Assert.Equal(1, PlayerInfo.CurrentCarID);
            Assert.Equal(1, car.GetComponent<CarDataHolder>().ID);
            return car;
        }
    }
}

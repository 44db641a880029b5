/*
 * SetCars stores the race cars and gives each one a PositionHolder. Every update re-ranks all cars
 * by the distance their AI controllers report and writes each rank into that car's holder, which
 * UpdateUI reads for the player.
 */
using UnityEngine;
using UnityEngine.UI;

// Ranks the race cars by the distance their AI controllers have passed.
public class Leaderboard : MonoBehaviour
{
    public Text positionText;

    GameObject[] cars = new GameObject[0];

    public void SetCars(GameObject[] raceCars)
    {
        cars = raceCars;
        foreach (GameObject car in cars)
        {
            if (!car.GetComponent<PositionHolder>())
            {
                car.AddComponent<PositionHolder>();
            }
        }
        UpdatePositions();
    }

    public void UpdateUI(GameObject playerCar)
    {
        UpdatePositions();
        if (positionText)
        {
            // playerCar needs a PositionHolder, and only SetCars adds one.
            positionText.text = string.Format("{0} / {1}", playerCar.GetComponent<PositionHolder>().Position, cars.Length);
        }
    }

    void UpdatePositions()
    {
        // A car's rank is one plus the number of cars ahead of it, with ties going to the earlier
        // index: distances 10, 20 and 20 give ranks 3, 1 and 2. The cost grows with the square of
        // the car count.
        for (int i = 0; i < cars.Length; i++)
        {
            float distance = Distance(cars[i]);
            int position = 1;
            for (int j = 0; j < cars.Length; j++)
            {
                float other = Distance(cars[j]);
                if (other > distance || other == distance && j < i)
                {
                    position++;
                }
            }
            cars[i].GetComponent<PositionHolder>().Position = position;
        }
    }

    static float Distance(GameObject car)
    {
        return car.GetComponent<EVPSmartAICarController>().totalDistancePassed;
    }

    public class PositionHolder : MonoBehaviour
    {
        public int Position = 1;
    }
}

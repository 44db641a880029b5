using System.Linq;
using UnityEngine;

namespace OG.OGResources
{
    public static class Cars
    {
        // Car prefabs under Resources/Cars, ordered so that the index is the car's CarDataHolder.ID.
        public static GameObject[] GetAll()
        {
            return Resources.LoadAll<GameObject>("Cars").OrderBy(car => car.GetComponent<CarDataHolder>().ID).ToArray();
        }
    }
}

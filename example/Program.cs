using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Scenes.RegisterAll();
        return 0;
    }
}

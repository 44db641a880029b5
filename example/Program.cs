/*
 * Console entry for the example. Main points UnityHost at a player.prefs file beside the nearest
 * Example.csproj, searching upward first from the working directory and then from the app's base
 * directory, and hands standard input to Run. Run steps frames through UnityHost, and Press turns
 * a command line into a reflective method call, so input lines are the only control path.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using OG;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

// The start: does the host's part. Registers the scenes, loads the Menu, runs the player loop and reads lines:
// "Type.Method [arg]" presses that button (calls the public method on the active component), a number N runs N frames, "quit" ends.
public static class Program
{
    public static int Main()
    {
        // If both searches find no project, null is assigned.
        UnityHost.PrefsFile = PrefsFile(Directory.GetCurrentDirectory()) ?? PrefsFile(AppContext.BaseDirectory);
        return Run(Console.In);
    }

    public static int Run(TextReader input)
    {
        Scenes.RegisterAll(name => Console.WriteLine("Scene loaded: " + name));
        SceneManager.LoadScene((int)OGScene.MENU);
        // Five frames are run before the first command is read, so the loaded Menu has already
        // been stepped.
        UnityHost.Frames(5);
        // The loop stops at end of input, on a trimmed "quit", or once Application.quitRequested
        // is set.
        for (string line = input.ReadLine(); line != null && line.Trim() != "quit" && !Application.quitRequested; line = input.ReadLine())
        {
            line = line.Trim();
            // Numbers are checked first: "0" or "-3" parse here and go to Frames, never to Press.
            if (int.TryParse(line, out int n))
            {
                UnityHost.Frames(n);
            }
            else if (line.Length > 0 && Press(line))
            {
                // A press whose method was found runs one frame, even if the call threw.
                UnityHost.Frames(1);
            }
            else if (line.Length > 0)
            {
                Console.WriteLine("Unknown: " + line);
            }
        }
        return 0;
    }

    static bool Press(string line)
    {
        // Splits at the first space only, so "A.B x y" passes "x y" as one argument.
        string[] words = line.Split(new[] { ' ' }, 2);
        // LastIndexOf lets namespaced names through: "OG.Foo.Bar" gives type "OG.Foo" and method
        // "Bar"; a leading or missing dot leaves typeName null, which matches no type.
        int dot = words[0].LastIndexOf('.');
        string typeName = dot > 0 ? words[0].Substring(0, dot) : null;
        // Searches only the assembly that holds GameController3, matches either the short or the
        // full name, and accepts only Component types.
        Type type = typeof(GameController3).Assembly.GetTypes().FirstOrDefault(t => (t.Name == typeName || t.FullName == typeName) && typeof(Component).IsAssignableFrom(t));
        Object target = type == null ? null : Object.FindObjectOfType(type);
        // Takes the first public instance method with that name whose parameter count equals the
        // number of argument words (0 or 1); with an argument, the parameter type must be
        // IConvertible, which includes strings, numbers and enums.
        MethodInfo method = target == null ? null : type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == words[0].Substring(dot + 1) && m.GetParameters().Length == words.Length - 1
                && (words.Length == 1 || typeof(IConvertible).IsAssignableFrom(m.GetParameters()[0].ParameterType)));
        if (method == null)
        {
            return false;
        }
        try
        {
            Type p = words.Length > 1 ? method.GetParameters()[0].ParameterType : null;
            // Enums parse by member name, ignoring case; other types convert with the invariant
            // culture, so "1.5" reads the same on any machine.
            object[] args = p == null ? null : new[] { p.IsEnum ? Enum.Parse(p, words[1], true) : Convert.ChangeType(words[1], p, CultureInfo.InvariantCulture) };
            // DoNotWrapExceptions lets the method's own exception reach the catch instead of a
            // TargetInvocationException.
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
        catch (Exception e)
        {
            // Failures, including an argument that will not convert, are printed, and the line
            // still counts as pressed.
            Console.WriteLine(e.GetType().Name + ": " + e.Message + " (" + line + ")");
        }
        return true;
    }

    static string PrefsFile(string dir)
    {
        // Walks from dir up to the file system root; the first directory holding Example.csproj or
        // example/Example.csproj wins, and the prefs path sits beside that project file.
        for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
        {
            foreach (string project in new[] { "Example.csproj", "example/Example.csproj" })
            {
                if (File.Exists(Path.Combine(d.FullName, project)))
                {
                    return Path.Combine(Path.GetDirectoryName(Path.Combine(d.FullName, project)), "player.prefs");
                }
            }
        }
        return null;
    }
}

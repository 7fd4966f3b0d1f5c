using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Samples.DirectX.UtilityToolkit;
using Xunit;

// Every game opens a window on this test thread's display; one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a program's own Main and, once its window is up, a test script inside its message loop.
/// The script presses keys and clicks on the window, runs frames and reads the game's state.
/// </summary>
public class GameRun
{
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public Form Window;
    public Framework Framework;
    public object Engine;

    /// <summary>Returns Main's exit code; a failed script closes the window and is thrown after.</summary>
    public static int Start(Type engineType, Action<GameRun> script)
    {
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        GameRun run = new GameRun();
        Exception failure = null;
        Timer timer = new Timer();
        timer.Interval = 1;
        timer.Tick += delegate
        {
            timer.Stop();
            run.Window = Application.OpenForms[Application.OpenForms.Count - 1];
            run.Framework = (Framework)Get(run.Window, "framework");
            run.Engine = Get(run.Framework, "callback");
            try { script(run); }
            catch (Exception e) { failure = e; run.Window.Close(); }
        };
        timer.Start();
        int exitCode = (int)engineType.GetMethod("Main", Members).Invoke(null, null);
        timer.Dispose();
        // The program's process would end here, and with it the sockets of its session.
        object network = Get(run.Engine, "network");
        TcpListener listener = (TcpListener)Get(network, "listener");
        TcpClient connection = (TcpClient)Get(network, "connection");
        if (listener != null) listener.Stop();
        if (connection != null) connection.Close();
        if (failure != null)
            throw new Exception("The test script failed.", failure);
        return exitCode;
    }

    public static object Get(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, Members);
            if (field != null)
                return field.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    /// <summary>A field of the game engine.</summary>
    public object this[string name]
    {
        get { return Get(Engine, name); }
        set { Engine.GetType().GetField(name, Members).SetValue(Engine, value); }
    }

    void Raise(string handler, EventArgs e)
    {
        typeof(Control).GetMethod(handler, Members).Invoke(Window, new object[] { e });
    }

    public void KeyDown(Keys key) { Raise("OnKeyDown", new KeyEventArgs(key)); }
    public void KeyUp(Keys key) { Raise("OnKeyUp", new KeyEventArgs(key)); }

    public void Type(params Keys[] keys)
    {
        foreach (Keys key in keys)
        {
            KeyDown(key);
            KeyUp(key);
        }
    }

    /// <summary>Holds a key down while frames run for the given time.</summary>
    public void Hold(Keys key, double seconds)
    {
        KeyDown(key);
        Frames(seconds);
        KeyUp(key);
    }

    public void Click(int x, int y)
    {
        Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        Raise("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
    }

    public void Frames(double seconds)
    {
        Until(() => false, seconds);
    }

    /// <summary>Runs frames, at least one, until the condition holds or the time is up.</summary>
    public bool Until(Func<bool> condition, double seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        do
        {
            Application.DoEvents();
            Framework.Render3DEnvironment();
            if (condition())
                return true;
        } while (clock.Elapsed.TotalSeconds < seconds);
        return false;
    }
}

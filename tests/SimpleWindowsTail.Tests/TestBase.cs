using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimpleWindowsTail.Tests;

/// <summary>
/// Base of every test: settings go to a temporary folder instead of the user's own, log files are
/// written to a folder of the test's own, and the forms left open are closed after each test.
/// </summary>
public abstract class TestBase : IDisposable
{
    private static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "swt-config-" + Guid.NewGuid().ToString("N"));
    protected readonly string LogDir;

    static TestBase()
    {
        // Under Mono the application-data folder follows XDG_CONFIG_HOME.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
    }

    protected TestBase()
    {
        if (Directory.Exists(ConfigHome)) Directory.Delete(ConfigHome, true);
        LogDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "swt-logs-" + Guid.NewGuid().ToString("N"))).FullName;
        // As on the program's own UI thread, posted work runs in this thread's message loop.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
    }

    protected MainForm OpenMainForm()
    {
        var form = new MainForm();
        form.Show();
        Pump();
        return form;
    }

    /// <summary>Closes the form as the user would, so that it saves its settings.</summary>
    protected static void CloseForm(Form form)
    {
        form.Close();
        Pump();
    }

    protected string WriteLog(string name, params string[] lines)
    {
        var path = Path.Combine(LogDir, name);
        File.WriteAllText(path, lines.Length == 0 ? "" : string.Join("\n", lines) + "\n");
        return path;
    }

    protected static void Append(string path, params string[] lines) =>
        File.AppendAllText(path, string.Join("\n", lines) + "\n");

    /// <summary>Runs the message loop for a while.</summary>
    protected static void Pump(int milliseconds = 100)
    {
        var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
        do { Application.DoEvents(); Thread.Sleep(5); } while (DateTime.UtcNow < end);
    }

    /// <summary>Runs the message loop until the condition holds, for five seconds at most.</summary>
    protected static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
        while (!condition())
        {
            if (DateTime.UtcNow > end) return false;
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return true;
    }

    protected static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(target)!;

    /// <summary>Calls one of the form's own (private) handlers or methods.</summary>
    protected static object? Call(object target, string method, params object?[] args) =>
        Find(target.GetType(), method).Invoke(target, args);

    private static MethodInfo Find(Type type, string method) =>
        type.GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!;

    protected static object? CallStatic(Type type, string method, params object?[] args) =>
        Find(type, method).Invoke(null, args);

    /// <summary>
    /// Answers the next message box with the given result, from a timer of the message loop that
    /// the box runs; the returned function gives the box's caption and text once it was shown.
    /// </summary>
    protected static Func<string?> AnswerMessageBox(DialogResult answer)
    {
        string? seen = null;
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
            if (box == null) return;
            timer.Stop();
            var text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(box);
            seen = box.Text + ": " + text;
            box.DialogResult = answer;
        };
        timer.Start();
        return () => seen;
    }

    public void Dispose()
    {
        foreach (var form in Application.OpenForms.Cast<Form>().ToList()) { form.Close(); form.Dispose(); }
        Pump(20);
        try { Directory.Delete(LogDir, true); } catch (IOException) { }
    }
}

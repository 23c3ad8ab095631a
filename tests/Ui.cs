using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Obvavan;

/// <summary>
/// Drives the program's forms the way a user would: menu clicks, modal dialogs answered or closed.
/// </summary>
internal static class Ui
{
    private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    static Ui()
    {
        // An exception in an event handler fails the test instead of opening an error dialog.
        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
    }

    public static FormMain NewMain(string arg = "")
    {
        FormMain form = new FormMain(arg);
        form.Show();
        Application.DoEvents();
        return form;
    }

    /// <summary>Starts the program with a .his and waits until its open sequence has ended.</summary>
    public static FormMain Open(string his)
    {
        FormMain form = NewMain(his);
        Xunit.Assert.True(WaitFor(() => Get<object>(form, "G_fmWait") == null));
        return form;
    }

    public static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, All).GetValue(target);
    }

    public static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, All).Invoke(target, args);
    }

    public static void Click(object target, string menuField)
    {
        Get<ToolStripItem>(target, menuField).PerformClick();
        Application.DoEvents();
    }

    private static readonly HashSet<Form> Answered = new HashSet<Form>();

    /// <summary>Types the path into Mono's open or save dialog and presses its button; false for another window.</summary>
    public static bool AnswerFileDialog(Form form, string path)
    {
        FieldInfo owner = form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
        FileDialog dialog = owner == null ? null : owner.GetValue(form) as FileDialog;
        if (dialog == null) return false;
        if (!Answered.Add(form)) return true;
        Func<string, Control> get = name => (Control)typeof(FileDialog).GetField(name, All).GetValue(dialog);
        // Typed and pressed after this tick, once the dialog has settled, so that a message box
        // it opens is seen and closed too.
        form.BeginInvoke(new Action(() =>
        {
            get("fileNameComboBox").Text = path;
            ((Button)get("openSaveButton")).PerformClick();
        }));
        return true;
    }

    /// <summary>Pumps messages until the condition holds or the time runs out.</summary>
    public static bool WaitFor(Func<bool> condition, int milliseconds = 20000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
        while (!condition())
        {
            if (DateTime.Now > end) return false;
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
        return true;
    }
}

/// <summary>
/// While alive, every modal window that opens is recorded (caption, texts of its controls and
/// string fields, so a message box's text too) and handed to Answer; a window Answer leaves open
/// is closed.
/// </summary>
internal sealed class Dialogs : IDisposable
{
    public readonly List<string> Seen = new List<string>();
    public Func<Form, bool> Answer;
    private readonly Timer timer = new Timer { Interval = 100 };
    private readonly List<Form> forms = new List<Form>();

    public Dialogs(Func<Form, bool> answer = null)
    {
        Answer = answer;
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                Seen.Add(Describe(form));
                forms.Add(form);
                if (Answer == null || !Answer(form)) form.Close();
            }
        };
        timer.Start();
    }

    public string All { get { return string.Join("\n", Seen); } }

    private static string Describe(Form form)
    {
        List<string> texts = new List<string> { form.GetType().Name, form.Text };
        Stack<Control> open = new Stack<Control>(form.Controls.Cast<Control>());
        while (open.Count > 0)
        {
            Control c = open.Pop();
            texts.Add(c.Text);
            foreach (Control child in c.Controls) open.Push(child);
        }
        foreach (FieldInfo f in form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            if (f.FieldType == typeof(string)) texts.Add((string)f.GetValue(form));
        }
        return string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t)));
    }

    /// <summary>Also disposes the windows seen, which a closed modal form is not by itself:
    /// Mono's finalizer of a form fails at the end of the test run.</summary>
    public void Dispose()
    {
        timer.Dispose();
        foreach (Form form in forms) form.Dispose();
    }
}

using SimpleWindowsTail.Themes;

namespace SimpleWindowsTail;

static class Program
{
    /// <summary>
    /// Clipboard and Windows Forms both require a single-threaded apartment.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        // Enable high DPI support
#if NETCOREAPP
        Application.SetHighDpiMode(HighDpiMode.PerMonitorV2);
#endif
        
        // Enable visual styles
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        
        // Set up DevExpress
        DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(DevExpress.LookAndFeel.SkinStyle.Office2019Black);
        DevExpress.Utils.AppearanceObject.DefaultFont = new Font(AppTheme.FontFamilyUI, AppTheme.FontSizeSmall);

        // Global error handling
        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
        Application.ThreadException += Application_ThreadException;
        // This covers exceptions on non-UI threads. The process still terminates afterwards, so
        // the dialog is the last chance to report.
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

        // Handle command-line arguments (files to open)
        var filesToOpen = args.Where(File.Exists).ToList();
        
        // Create main form
        var mainForm = new MainForm();
        
        if (filesToOpen.Count > 0)
        {
            mainForm.Shown += (s, e) =>
            {
                foreach (var file in filesToOpen)
                {
                    mainForm.AddFile(file);
                }
            };
        }
        
        Application.Run(mainForm);
    }

    private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
    {
        ShowErrorDialog(e.Exception);
    }

    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is typed as object and need not be an Exception, so non-Exception
        // objects are not shown.
        if (e.ExceptionObject is Exception ex)
        {
            ShowErrorDialog(ex);
        }
    }

    private static void ShowErrorDialog(Exception ex)
    {
        var message = $"An unexpected error occurred:\n\n{ex.Message}\n\nStack trace has been copied to clipboard.";
        
        // Clipboard access fails when another process holds it open. Swallowing that keeps the
        // error dialog from being replaced by a second exception.
        try
        {
            System.Windows.Forms.Clipboard.SetText(ex.ToString());
        }
        catch { }

        MessageBox.Show(
            message,
            "SimpleWindowsTail - Error",
            MessageBoxButtons.OK,
            MessageBoxIcon.Error);
    }
}

/*
 * Installs, starts or removes one application from a WPF window. Once the window has rendered, the
 * presence of the executable in the install folder under roaming AppData picks the path. If it is
 * there, the user chooses between uninstalling and launching. If it is not, the archive is
 * downloaded beside the launcher, extracted after a timed progress display, shortcuts go on the
 * desktop and in the Start menu, and the program starts. The WebClient, the install path and the
 * progress bar, percentage and title controls are shared by all steps, and most paths end by
 * closing the window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace LorvaRa
{
    public partial class App : System.Windows.Application { }

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Source of the release archive; it is only read by DownloadAndExtractFilesAsync.
        /// </summary>
        private string binDownloadUrl = "https://downloads.example/releases/Syroria.zip";
        /// <summary>
        /// A bare file name, joined to the launcher's base directory so the archive lands next to
        /// the launcher rather than in the current directory.
        /// </summary>
        private string binZipFile = "bin.zip";

        /// <summary>
        /// Set once in the constructor; every install, shortcut and uninstall path is built from
        /// it.
        /// </summary>
        private string installPath;

        /// <summary>
        /// One instance serves the whole window, so the progress handler is attached and detached
        /// around each download.
        /// </summary>
        private WebClient wc = new WebClient();

        public MainWindow()
        {
            InitializeComponent();
            installPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Syroria");
        }

        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            // Only the executable decides whether the application counts as installed; a folder
            // without it leads to a fresh install.
            if (Directory.Exists(installPath) && File.Exists(Path.Combine(installPath, "Syroria.exe")))
            {
                var result = MessageBox.Show("Syroria is already installed. Do you want to uninstall it?", "Uninstall Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    await UninstallAppAsync();
                }
                else
                {
                    StartApp();
                }
            }
            else
            {
                // Download and extract files async
                await DownloadAndExtractFilesAsync();

                // Download and extraction errors are caught and shown inside
                // DownloadAndExtractFilesAsync, so the missing executable is how a failure shows
                // up here; the window then closes without creating shortcuts or launching.
                if (!File.Exists(Path.Combine(installPath, "Syroria.exe")))
                {
                    this.Close();
                    return;
                }

                // Create shortcuts once it's downloaded and extracted
                CreateShortcuts();

                // Once downloaded and extracted, boot the program
                StartApp();
            }
        }

        #region STARTAPP
        private void StartApp()
        {
            Title.Text = "Starting Syroria";
            string appExe = Path.Combine(installPath, "Syroria.exe");

            // The launcher closes right after starting the process and does not wait for it.
            Process.Start(appExe);
            this.Close();
        }
        #endregion

        #region DOWNLOADANDEXTRACT
        private async Task DownloadAndExtractFilesAsync()
        {
            UpdateTitle("Downloading Syroria...");
            progressBar.IsIndeterminate = false;
            progressBar.Value = 0;
            TitlePercantage.Text = $"{progressBar.Value}%";

            string binZipFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, binZipFile);

            // The finally block detaches the handler and deletes the archive whether or not the
            // download or extraction succeeded.
            try
            {
                wc.DownloadProgressChanged += Wc_DownloadProgressChanged;
                await wc.DownloadFileTaskAsync(binDownloadUrl, binZipFilePath);

                UpdateTitle("Extracting Syroria...");
                progressBar.Value = 0;
                await ExtractFilesAsync(binZipFilePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to download and extract files: {ex.Message}", "Error");
            }
            finally
            {
                wc.DownloadProgressChanged -= Wc_DownloadProgressChanged;
                File.Delete(binZipFilePath);
            }
        }

        private void Wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            progressBar.Value = e.ProgressPercentage;
            TitlePercantage.Text = $"{progressBar.Value}%";
        }

        /// <summary>
        /// Shows about eleven seconds of timed progress before the real extraction runs in one call
        /// at the end.
        /// </summary>
        private async Task ExtractFilesAsync(string zipFilePath)
        {
            LoadingPanel.Visibility = Visibility.Visible;
            progressBar.IsIndeterminate = false; // Change to step progress bar
            progressBar.Value = 0;

            int totalTime = 10; // The time it'll take to extract, but unknown, so we'll just same a fixed time, so the user knows it's extracting
            // Runs totalTime + 1 times: with totalTime 10, i goes 0 to 10, and (i * 100) / 10
            // gives 0, 10 and so on up to 100. Each title change comes after that pass's
            // one-second delay, at i = 0, 5 and 10.
            for (int i = 0; i <= totalTime; i++)
            {
                await Task.Delay(1000); // Simulate time taken for extraction
                progressBar.Value = (i * 100) / totalTime; // Update progress
                TitlePercantage.Text = $"{progressBar.Value}%";

                // We'll just update the title if someone is looking, just to make it seem like it is doing something
                if (i == 0)
                {
                    UpdateTitle("Starting extraction...");
                }
                else if (i == totalTime / 2)
                {
                    UpdateTitle("Extracting files...");
                }
                else if (i == totalTime)
                {
                    UpdateTitle("Finalizing extraction...");
                }
            }

            // Files left by an earlier, failed extraction would make ExtractToDirectory throw
            if (Directory.Exists(installPath))
            {
                Directory.Delete(installPath, true);
            }

            // Runs synchronously on the UI thread after the display loop, so the window stays
            // unresponsive until extraction finishes.
            ZipFile.ExtractToDirectory(zipFilePath, installPath);
        }
        #endregion
        private void CreateShortcuts()
        {
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // The subfolder must exist before the shortcut can be saved into it.
            string startMenuPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", "LorvaRa");
            if (!Directory.Exists(startMenuPath))
            {
                Directory.CreateDirectory(startMenuPath);
            }

            // Both shortcuts are named Syroria.lnk, which are the same paths DeleteShortcuts
            // removes.
            CreateShortcut("Syroria", Path.Combine(installPath, "Syroria.exe"), desktopPath);
            CreateShortcut("Syroria", Path.Combine(installPath, "Syroria.exe"), startMenuPath);
        }

        private void CreateShortcut(string shortcutName, string targetPath, string shortcutLocation)
        {
            string shortcutFilePath = Path.Combine(shortcutLocation, shortcutName + ".lnk");

            string iconPath = Path.Combine(installPath, "bin", "Syroria.ico");
            // Gets the COM class registered under this CLSID. The late-bound CreateShortcut result
            // is cast to the IWshShortcut interface so its properties can be set.
            Type wshShellType = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));
            dynamic wshShell = Activator.CreateInstance(wshShellType);
            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)wshShell.CreateShortcut(shortcutFilePath);
            shortcut.Description = "Syroria Application";
            shortcut.TargetPath = targetPath;
            // Starts the program in the install folder, so relative paths inside it resolve there.
            shortcut.WorkingDirectory = installPath;
            shortcut.IconLocation = iconPath;
            // The .lnk file is only written to disk by Save; setting the properties alone writes
            // nothing.
            shortcut.Save();
        }

        private void UpdateTitle(string message)
        {
            // Invoke runs the update on the UI thread and waits for it, so this can be called from
            // any thread.
            this.Dispatcher.Invoke(() => Title.Text = message);
        }

        private void DeleteShortcuts()
        {
            string desktopShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Syroria.lnk");
            string startMenuShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", "LorvaRa", "Syroria.lnk");

            if (File.Exists(desktopShortcutPath))
            {
                File.Delete(desktopShortcutPath);
            }

            if (File.Exists(startMenuShortcutPath))
            {
                File.Delete(startMenuShortcutPath);
            }
        }

        private async Task UninstallAppAsync()
        {
            LoadingPanel.Visibility = Visibility.Visible;

            UpdateTitle("Uninstalling Syroria...");
            progressBar.IsIndeterminate = false; // Change to step progress bar
            progressBar.Value = 0;

            try
            {
                // Sixteen passes, i from 0 to 15, each followed by a one-second delay. Integer
                // division truncates, so i = 1 shows 6% (100 / 15) and i = 15 shows 100%.
                int totalTime = 15; // The time it'll take to uninstall, but unknown, so we'll just same a fixed time, so the user knows it's uninstalling
                for (int i = 0; i <= totalTime; i++)
                {
                    progressBar.Value = (i * 100) / totalTime;
                    TitlePercantage.Text = $"{progressBar.Value}%";
                    if (i == 3)
                    {
                        UpdateTitle("Removing files...");
                    }
                    else if (i == 7)
                    {
                        UpdateTitle("Cleaning up...");
                        // Shortcuts are removed partway through the loop, but the install folder
                        // is only deleted after the loop ends.
                        DeleteShortcuts();
                    }
                    else if (i == 13)
                    {
                        UpdateTitle("Finalizing uninstallation...");
                    }

                    await Task.Delay(1000);
                }

                if (Directory.Exists(installPath))
                {
                    Directory.Delete(installPath, true);
                }

                MessageBox.Show("Syroria has been successfully uninstalled.", "Uninstall Complete", MessageBoxButton.OK, MessageBoxImage.Information);
                this.Close();
            }
            catch (Exception ex)
            {
                // On failure the window stays open, and whatever was removed before the exception
                // stays removed.
                MessageBox.Show($"Failed to uninstall: {ex.Message}", "Uninstall Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be held down, so other buttons are ignored here.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
    }
}

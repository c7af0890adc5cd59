/*
 * Builds a fixed-size About dialog entirely in code, with optional images from the Resources
 * folder beside the executable, the assembly version, and links opened in the desktop browser.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DruidAdminTool.Shared;

namespace DruidAdminTool.Forms
{
    public class AboutForm : Form
    {
        public AboutForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both image loads swallow every exception, so a missing or unreadable file just leaves
        /// that image out; a null version falls back to 1.0.0.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            // Basic Form Settings
            this.Text = "About Druid Admin Tool";
            this.ClientSize = new System.Drawing.Size(450, 400);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.BackColor = System.Drawing.Color.White;

            // Try to load Icon
            try
            {
                string iconPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "druid.ico");
                if (File.Exists(iconPath))
                    this.Icon = new System.Drawing.Icon(iconPath);
            }
            catch { }

            // Logo
            PictureBox pb = new PictureBox();
            pb.Size = new System.Drawing.Size(150, 150);
            pb.Location = new System.Drawing.Point((this.ClientSize.Width - 150) / 2, 30);
            pb.SizeMode = PictureBoxSizeMode.Zoom;
            pb.BackColor = System.Drawing.Color.Transparent;
            
            try
            {
                string iconPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "druid.png");
                if (File.Exists(iconPath))
                   pb.Image = System.Drawing.Image.FromFile(iconPath);
            }
            catch { }

            // Title
            Label lblTitle = new Label();
            lblTitle.Text = "Druid Admin Tool";
            lblTitle.Font = new System.Drawing.Font("Segoe UI", 16, System.Drawing.FontStyle.Bold);
            lblTitle.ForeColor = DruidPalette.AmethystDark;
            lblTitle.Size = new System.Drawing.Size(this.ClientSize.Width - 40, 35);
            lblTitle.Location = new System.Drawing.Point(20, 195);
            lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // Version
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            string versionText = version != null ? $"Version {version.Major}.{version.Minor}.{version.Build}" : "Version 1.0.0";

            Label lblVersion = new Label();
            lblVersion.Text = versionText;
            lblVersion.Font = new System.Drawing.Font("Segoe UI", 10);
            lblVersion.ForeColor = System.Drawing.Color.Gray;
            lblVersion.Size = new System.Drawing.Size(this.ClientSize.Width - 40, 25);
            lblVersion.Location = new System.Drawing.Point(20, 235);
            lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

             Label lblDesc = new Label();
            lblDesc.Text = "Configuration Builder for Druid Diagnostics";
            lblDesc.Font = new System.Drawing.Font("Segoe UI", 9);
            lblDesc.ForeColor = System.Drawing.Color.Gray;
            lblDesc.Size = new System.Drawing.Size(this.ClientSize.Width - 40, 25);
            lblDesc.Location = new System.Drawing.Point(20, 260);
            lblDesc.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // Copyright
            LinkLabel lblCopyright = new LinkLabel();
            lblCopyright.Text = "Copyright © 2025 Northwind Studio Ltd";
            lblCopyright.Font = new System.Drawing.Font("Segoe UI", 9);
            lblCopyright.Size = new System.Drawing.Size(this.ClientSize.Width - 40, 25);
            lblCopyright.Location = new System.Drawing.Point(20, 300);
            lblCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lblCopyright.Links.Clear();
            
            int jalbeLioStart = lblCopyright.Text.IndexOf("Northwind Studio");
            if (jalbeLioStart >= 0)
            {
                lblCopyright.Links.Add(jalbeLioStart, "Northwind Studio".Length, "https://www.northwindstudio.example");
            }
            
            lblCopyright.LinkColor = DruidPalette.Amethyst;
            lblCopyright.ActiveLinkColor = DruidPalette.AmethystLight;
            lblCopyright.LinkClicked += (s, e) => 
            {
                if (e.Link?.LinkData is string url)
                {
                    OpenInBrowser(url);
                }
            };

            // Links Panel
            FlowLayoutPanel pnlLinks = new FlowLayoutPanel();
            pnlLinks.Size = new System.Drawing.Size(this.ClientSize.Width - 40, 30);
            pnlLinks.Location = new System.Drawing.Point(20, 340);
            pnlLinks.FlowDirection = FlowDirection.LeftToRight;
            pnlLinks.WrapContents = false;
            pnlLinks.AutoSize = false;

            LinkLabel lnkTerms = CreateLink("Terms of Use", "https://www.northwindstudio.example/terms-and-conditions");
            Label lblSep = new Label { Text = "  |  ", AutoSize = true, ForeColor = System.Drawing.Color.Gray, Padding = new Padding(0,3,0,0) };
            LinkLabel lnkPrivacy = CreateLink("Privacy Policy", "https://www.northwindstudio.example/privacy");
            
            int totalWidth = 210; 
            pnlLinks.Padding = new Padding((pnlLinks.Width - totalWidth) / 2, 0, 0, 0);
            
            pnlLinks.Controls.Add(lnkTerms);
            pnlLinks.Controls.Add(lblSep);
            pnlLinks.Controls.Add(lnkPrivacy);

            this.Controls.Add(pb);
            this.Controls.Add(lblTitle);
            this.Controls.Add(lblVersion);
            this.Controls.Add(lblDesc);
            this.Controls.Add(lblCopyright);
            this.Controls.Add(pnlLinks);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Each handler captures its own URL, so clicking anywhere on the label text opens it.
        /// </summary>
        private LinkLabel CreateLink(string text, string url)
        {
            var link = new LinkLabel();
            link.Text = text;
            link.AutoSize = true;
            link.Font = new System.Drawing.Font("Segoe UI", 9);
            link.LinkColor = DruidPalette.Amethyst;
            link.ActiveLinkColor = DruidPalette.AmethystLight;
            // Top padding of 3 matches the separator label, keeping the row aligned.
            link.Padding = new Padding(0, 3, 0, 0);
            link.LinkClicked += (s, e) => 
            {
                OpenInBrowser(url);
            };
            return link;
        }

        /// <summary>
        /// Hands the URL to the desktop's browser. UseShellExecute must be true on Windows; without
        /// it .NET tries to run the URL as an executable and throws. Mono's shell execute cannot
        /// open URLs, so on Unix the URL goes to xdg-open.
        /// </summary>
        private static void OpenInBrowser(string url)
        {
            Process.Start(Environment.OSVersion.Platform == PlatformID.Unix
                ? new ProcessStartInfo("xdg-open", url) { UseShellExecute = false }
                : new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}

/*
 * Configures a TCP listener, hands each accepted connection to a Connection object, and packs the
 * input folder into a newly created folder under a mail profile. Main builds the form, shows a
 * license dialog when xbitwise is false, and copies command-line switches into the controls before
 * the message loop starts. Form1_Load creates server1 and wires its Connection event, so every
 * listener call must come after Load. StartService and StopService open and close the listener and
 * lock or unlock the option controls. LogFileName is shared state: server1_Connection and
 * RecordToLog rebuild it from txtLogLocation on every call, and the packing menu passes it on.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using Dart.PowerTCP.Sockets;
using App.Crypto;

namespace emlBridge
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public sealed class Form1 : System.Windows.Forms.Form
	{
		private const int BUFFERSIZE = 4096;
		private const string GREETING = "CalneVo eml Bridge POP Server (v3.7)";
				
		/// <summary>
		/// Starts as StringTable 2178, which RecordToLog treats as the marker for "no log file";
		/// every connection and every RecordToLog call overwrites it.
		/// </summary>
		private String LogFileName = StringTable.GetString(2178);

			/// <summary>
			/// When true, Main runs the message loop without showing the form, and StartService
			/// skips all control updates.
			/// </summary>
			private bool QuietMode;

			/// <summary>
			/// When false, Main shows the license dialog, Form1_Load forces and locks four options,
			/// and server1_Connection closes the form after its first connection.
			/// </summary>
			private bool xbitwise;

		private System.Windows.Forms.Button btnStartService;
				
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtInputFolder;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button btnBrowseForInputFolder;
		
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem mnuAbout;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox chkAllowDelete;
		private System.Windows.Forms.CheckBox chkLocalHost;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.NotifyIcon notifyIcon2;
		private System.Windows.Forms.NotifyIcon notifyIcon3;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.CheckBox chkReReadMessages;
		private System.Windows.Forms.CheckBox chkIncludeSubFolders;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.TextBox txtLogLocation;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.CheckBox chkTurnLogOn;
		private System.Windows.Forms.MenuItem menuItem19;
		/// <summary>
		/// Set by a command-line switch; Form1_Shown then hides the form to the tray and starts
		/// listening.
		/// </summary>
		private bool DoAutoRun;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.Button btnTestPort;
		/// <summary>
		/// Created in Form1_Load rather than by the designer, so it is null until Load has run.
		/// </summary>
		private Dart.PowerTCP.Sockets.Server server1;
		private Dart.PowerTCP.Sockets.Server server2;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.TextBox txtFilter;

		/// <summary>
		/// Reset to 0 at the start of menuItem17_Click and compared with 25 after the packing
		/// dialog closes.
		/// </summary>
		private int MessageCount = 0;

		/// <summary>
		/// These four paths are filled by menuItem17_Click in order: install folder, profiles
		/// folder, chosen profile subfolder, then output folder.
		/// </summary>
		private string ThunderbirdInstallFolder = "";
		private string ThunderbirdProfilesFolder = "";
		private string ThunderbirdSelectedFolder = "";
		private string ThunderbirdOutputFolder = "";

		public Form1()
		{
			
			InitializeComponent();
			
		}
		
		
		/// <summary>
		/// components holds the tooltip, menus, notify icons and server2; server1 is created
		/// without a container, so it is not disposed here.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Captions, tooltips and font names all come from StringTable lookups. Server1's
		/// Connection handler is the one event that is not wired here; Form1_Load wires it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.btnStartService = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnBrowseForInputFolder = new System.Windows.Forms.Button();
			this.txtInputFolder = new System.Windows.Forms.TextBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lblStatus = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.txtLogLocation = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.chkTurnLogOn = new System.Windows.Forms.CheckBox();
			this.chkIncludeSubFolders = new System.Windows.Forms.CheckBox();
			this.chkLocalHost = new System.Windows.Forms.CheckBox();
			this.chkReReadMessages = new System.Windows.Forms.CheckBox();
			this.chkAllowDelete = new System.Windows.Forms.CheckBox();
			this.btnTestPort = new System.Windows.Forms.Button();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.notifyIcon2 = new System.Windows.Forms.NotifyIcon(this.components);
			this.notifyIcon3 = new System.Windows.Forms.NotifyIcon(this.components);
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.server2 = new Dart.PowerTCP.Sockets.Server(this.components);
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.txtFilter = new System.Windows.Forms.TextBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnStartService
			// 
			this.btnStartService.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.btnStartService.Font = new System.Drawing.Font(StringTable.GetString(723), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnStartService.Image = ((System.Drawing.Image)(resources.GetObject("btnStartService.Image")));
			this.btnStartService.Location = new System.Drawing.Point(8, 280);
			this.btnStartService.Name = "btnStartService";
			this.btnStartService.Size = new System.Drawing.Size(440, 32);
			this.btnStartService.TabIndex = 0;
			this.btnStartService.Text = StringTable.GetString(4390);
			this.toolTip1.SetToolTip(this.btnStartService, StringTable.GetString(4417));
			this.btnStartService.Click += new System.EventHandler(this.btnStartService_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.txtFilter);
			this.groupBox1.Controls.Add(this.btnBrowseForInputFolder);
			this.groupBox1.Controls.Add(this.txtInputFolder);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(440, 56);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = StringTable.GetString(4490);
			// 
			// btnBrowseForInputFolder
			// 
			this.btnBrowseForInputFolder.Image = ((System.Drawing.Image)(resources.GetObject("btnBrowseForInputFolder.Image")));
			this.btnBrowseForInputFolder.Location = new System.Drawing.Point(8, 24);
			this.btnBrowseForInputFolder.Name = "btnBrowseForInputFolder";
			this.btnBrowseForInputFolder.Size = new System.Drawing.Size(18, 17);
			this.btnBrowseForInputFolder.TabIndex = 1;
			this.toolTip1.SetToolTip(this.btnBrowseForInputFolder, StringTable.GetString(4653));
			this.btnBrowseForInputFolder.Click += new System.EventHandler(this.btnBrowseForInputFolder_Click);
			// 
			// txtInputFolder
			// 
			this.txtInputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtInputFolder.Location = new System.Drawing.Point(40, 24);
			this.txtInputFolder.Name = "txtInputFolder";
			this.txtInputFolder.Size = new System.Drawing.Size(344, 20);
			this.txtInputFolder.TabIndex = 0;
			this.txtInputFolder.Text = StringTable.GetString(4797);
			this.toolTip1.SetToolTip(this.txtInputFolder, StringTable.GetString(4826));
			this.txtInputFolder.TextChanged += new System.EventHandler(this.txtInputFolder_TextChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.groupBox2.Controls.Add(this.lblStatus);
			this.groupBox2.Location = new System.Drawing.Point(8, 200);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(440, 72);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = StringTable.GetString(4917);
			// 
			// lblStatus
			// 
			this.lblStatus.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblStatus.Font = new System.Drawing.Font(StringTable.GetString(723), 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblStatus.Location = new System.Drawing.Point(8, 24);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(424, 40);
			this.lblStatus.TabIndex = 0;
			this.lblStatus.Text = StringTable.GetString(4965);
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// txtLogLocation
			// 
			this.txtLogLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtLogLocation.Enabled = false;
			this.txtLogLocation.Location = new System.Drawing.Point(160, 16);
			this.txtLogLocation.Name = "txtLogLocation";
			this.txtLogLocation.Size = new System.Drawing.Size(264, 20);
			this.txtLogLocation.TabIndex = 0;
			this.txtLogLocation.Text = StringTable.GetString(5029);
			this.toolTip1.SetToolTip(this.txtLogLocation, StringTable.GetString(5036));
			this.txtLogLocation.TextChanged += new System.EventHandler(this.txtLogLocation_TextChanged);
			// 
			// button1
			// 
			this.button1.Image = ((System.Drawing.Image)(resources.GetObject("button1.Image")));
			this.button1.Location = new System.Drawing.Point(136, 16);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(18, 17);
			this.button1.TabIndex = 2;
			this.toolTip1.SetToolTip(this.button1, StringTable.GetString(4653));
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// chkTurnLogOn
			// 
			this.chkTurnLogOn.Location = new System.Drawing.Point(8, 16);
			this.chkTurnLogOn.Name = "chkTurnLogOn";
			this.chkTurnLogOn.Size = new System.Drawing.Size(120, 24);
			this.chkTurnLogOn.TabIndex = 3;
			this.chkTurnLogOn.Text = StringTable.GetString(5131);
			this.toolTip1.SetToolTip(this.chkTurnLogOn, StringTable.GetString(5164));
			this.chkTurnLogOn.CheckedChanged += new System.EventHandler(this.chkTurnLogOn_CheckedChanged);
			// 
			// chkIncludeSubFolders
			// 
			this.chkIncludeSubFolders.Location = new System.Drawing.Point(8, 40);
			this.chkIncludeSubFolders.Name = "chkIncludeSubFolders";
			this.chkIncludeSubFolders.Size = new System.Drawing.Size(136, 24);
			this.chkIncludeSubFolders.TabIndex = 3;
			this.chkIncludeSubFolders.Text = StringTable.GetString(5266);
			this.toolTip1.SetToolTip(this.chkIncludeSubFolders, StringTable.GetString(5307));
			// 
			// chkLocalHost
			// 
			this.chkLocalHost.Checked = true;
			this.chkLocalHost.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkLocalHost.Location = new System.Drawing.Point(152, 16);
			this.chkLocalHost.Name = "chkLocalHost";
			this.chkLocalHost.Size = new System.Drawing.Size(112, 24);
			this.chkLocalHost.TabIndex = 2;
			this.chkLocalHost.Text = StringTable.GetString(5496);
			this.toolTip1.SetToolTip(this.chkLocalHost, StringTable.GetString(5529));
			// 
			// chkReReadMessages
			// 
			this.chkReReadMessages.Checked = true;
			this.chkReReadMessages.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkReReadMessages.Location = new System.Drawing.Point(152, 40);
			this.chkReReadMessages.Name = "chkReReadMessages";
			this.chkReReadMessages.Size = new System.Drawing.Size(144, 24);
			this.chkReReadMessages.TabIndex = 1;
			this.chkReReadMessages.Text = StringTable.GetString(5687);
			this.toolTip1.SetToolTip(this.chkReReadMessages, StringTable.GetString(5728));
			// 
			// chkAllowDelete
			// 
			this.chkAllowDelete.Location = new System.Drawing.Point(8, 16);
			this.chkAllowDelete.Name = "chkAllowDelete";
			this.chkAllowDelete.Size = new System.Drawing.Size(136, 24);
			this.chkAllowDelete.TabIndex = 0;
			this.chkAllowDelete.Text = StringTable.GetString(5884);
			this.toolTip1.SetToolTip(this.chkAllowDelete, StringTable.GetString(5911));
			// 
			// btnTestPort
			// 
			this.btnTestPort.Location = new System.Drawing.Point(64, 32);
			this.btnTestPort.Name = "btnTestPort";
			this.btnTestPort.Size = new System.Drawing.Size(40, 23);
			this.btnTestPort.TabIndex = 5;
			this.btnTestPort.Text = StringTable.GetString(6116);
			this.toolTip1.SetToolTip(this.btnTestPort, StringTable.GetString(6125));
			this.btnTestPort.Click += new System.EventHandler(this.btnTestPort_Click);
			// 
			// txtPort
			// 
			this.txtPort.Location = new System.Drawing.Point(8, 32);
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(48, 20);
			this.txtPort.TabIndex = 4;
			this.txtPort.Text = StringTable.GetString(6249);
			this.toolTip1.SetToolTip(this.txtPort, StringTable.GetString(6256));
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem6,
																					  this.menuItem4,
																					  this.menuItem8,
																					  this.menuItem16,
																					  this.menuItem1});
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 0;
			this.menuItem6.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem7});
			this.menuItem6.Text = StringTable.GetString(6335);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 0;
			this.menuItem7.Text = StringTable.GetString(6346);
			this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem5,
																					   this.menuItem19});
			this.menuItem4.Text = StringTable.GetString(6357);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 0;
			this.menuItem5.Text = StringTable.GetString(6368);
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuItem19
			// 
			this.menuItem19.Index = 1;
			this.menuItem19.Text = StringTable.GetString(6395);
			this.menuItem19.Click += new System.EventHandler(this.menuItem19_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 2;
			this.menuItem8.Text = StringTable.GetString(6404);
			this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 3;
			this.menuItem16.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem17});
			this.menuItem16.Text = StringTable.GetString(6431);
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 0;
			this.menuItem17.Text = StringTable.GetString(6468);
			this.menuItem17.Click += new System.EventHandler(this.menuItem17_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 4;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuAbout,
																					  this.menuItem2,
																					  this.menuItem3});
			this.menuItem1.Text = StringTable.GetString(6525);
			// 
			// mnuAbout
			// 
			this.mnuAbout.Index = 0;
			this.mnuAbout.Text = StringTable.GetString(6536);
			this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = StringTable.GetString(6549);
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = StringTable.GetString(6576);
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox3.Controls.Add(this.chkIncludeSubFolders);
			this.groupBox3.Controls.Add(this.chkLocalHost);
			this.groupBox3.Controls.Add(this.chkReReadMessages);
			this.groupBox3.Controls.Add(this.chkAllowDelete);
			this.groupBox3.Location = new System.Drawing.Point(8, 64);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(320, 72);
			this.groupBox3.TabIndex = 3;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = StringTable.GetString(6595);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItem12,
																						  this.menuItem13,
																						  this.menuItem9,
																						  this.menuItem15,
																						  this.menuItem14,
																						  this.menuItem10,
																						  this.menuItem11});
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 0;
			this.menuItem12.Text = StringTable.GetString(6626);
			this.menuItem12.Click += new System.EventHandler(this.menuItem12_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 1;
			this.menuItem13.Text = StringTable.GetString(6645);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 2;
			this.menuItem9.Text = StringTable.GetString(6648);
			this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 3;
			this.menuItem15.Text = StringTable.GetString(6663);
			this.menuItem15.Click += new System.EventHandler(this.menuItem15_Click);
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 4;
			this.menuItem14.Text = StringTable.GetString(6645);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 5;
			this.menuItem10.Text = StringTable.GetString(6674);
			this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 6;
			this.menuItem11.Text = StringTable.GetString(4390);
			this.menuItem11.Click += new System.EventHandler(this.menuItem11_Click);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenu = this.contextMenu1;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = StringTable.GetString(6626);
			this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
			// 
			// notifyIcon2
			// 
			this.notifyIcon2.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon2.Icon")));
			this.notifyIcon2.Text = StringTable.GetString(6765);
			// 
			// notifyIcon3
			// 
			this.notifyIcon3.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon3.Icon")));
			this.notifyIcon3.Text = StringTable.GetString(6821);
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.chkTurnLogOn);
			this.groupBox4.Controls.Add(this.button1);
			this.groupBox4.Controls.Add(this.txtLogLocation);
			this.groupBox4.Location = new System.Drawing.Point(8, 144);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(440, 48);
			this.groupBox4.TabIndex = 4;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = StringTable.GetString(6863);
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.btnTestPort);
			this.groupBox5.Controls.Add(this.txtPort);
			this.groupBox5.Location = new System.Drawing.Point(336, 64);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(112, 72);
			this.groupBox5.TabIndex = 5;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = StringTable.GetString(6911);
			// 
			// server2
			// 
			this.server2.OwnerControl = this.server2;
			this.server2.PollingInterval = 1000;
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 321);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(464, 22);
			this.statusBar1.TabIndex = 6;
			this.statusBar1.Text = StringTable.GetString(6941);
			// 
			// txtFilter
			// 
			this.txtFilter.Location = new System.Drawing.Point(392, 24);
			this.txtFilter.Name = "txtFilter";
			this.txtFilter.Size = new System.Drawing.Size(40, 20);
			this.txtFilter.TabIndex = 2;
			this.txtFilter.Text = StringTable.GetString(6973);
			this.toolTip1.SetToolTip(this.txtFilter, StringTable.GetString(6984));
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(464, 343);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnStartService);
			this.Controls.Add(this.groupBox5);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = StringTable.GetString(6626);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Shown += new System.EventHandler(this.Form1_Shown);
			this.Resize += new System.EventHandler(this.Form1_Resize);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Main
		/// <summary>
		/// Runs the license check, then two passes over the command line, then starts the message
		/// loop unless a switch closed the form.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Form1 MyForm = new Form1();	
			if (true != MyForm.xbitwise)
			{    

				string ARTICLE_NO=StringTable.GetString(7106);
				KeyBlob news=new KeyBlob();
				news.exCode=ARTICLE_NO;
				news.server = LicenseSettings.ServerAddress;
				// If no time code is found at the configured server, the alternate server from the
				// table is used and populateData fills the license data.
				if (false == news.findTimeCode())
				{
					news.server = StringTable.GetString(7268);
					news.populateData();
				}
				TrialLicenseDlg.TrialLicenseDialog TLD=new TrialLicenseDlg.TrialLicenseDialog();
				TLD.ProgramName=StringTable.GetString(6626);
				TLD.PurchaseURL=StringTable.GetString(7446);
				TLD.license=news;
				TLD.ProgramIcon=MyForm.Icon;
				TLD.ShowDialog();

				// A rejected dialog shows an error and asks the application to exit.
				if (false == TLD.isoktocontinue)
				{
					MessageBox.Show(StringTable.GetString(7535), StringTable.GetString(6626), MessageBoxButtons.OK, MessageBoxIcon.Error);
					Application.Exit();
				}
			}

			// In restricted mode the tray menu item and the localhost option stay disabled.
			if (true != MyForm.xbitwise)
			{    
				MyForm.menuItem8.Enabled=false;
				MyForm.chkLocalHost.Enabled=false;
			}

			// GetCommandLineArgs includes the executable path as its first element. Each argument
			// is lowercased before the prefix test. The about switch closes a form that was never
			// shown, and the IsDisposed check below then ends Main.
			string[] argv = Environment.GetCommandLineArgs();
			foreach(string arg in argv)
			{
				if (arg.ToLower().StartsWith(StringTable.GetString(7578)))
				{
					MyForm.DoAutoRun = true;
				}
				
				if (arg.ToLower().StartsWith(StringTable.GetString(7595)))
				{
					MyForm.About();
					MyForm.Close();
				}
			}
			// The second pass reads switches that carry values. Each value is the text after a
			// fixed prefix length. A failure shows the argument and the exception, then closes the
			// form.
			if (true == MyForm.xbitwise)
			{
				foreach(string arg in argv)
				{
					if (arg.ToLower().StartsWith(StringTable.GetString(7578)))
					{
						MyForm.DoAutoRun = true;
						continue;
					}
					
					if (arg.ToLower().StartsWith(StringTable.GetString(7600)))
					{
						try
						{
							// Takes the text after the first 6 characters. It is not checked as a
							// number here; StartService and server1_Connection parse it later.
							MyForm.txtPort.Text = arg.Substring(6, arg.Length - 6);
						}		
						catch (Exception ex1)
						{
							System.Windows.Forms.MessageBox.Show(StringTable.GetString(7613) + arg + StringTable.GetString(7696) + ex1, 
								StringTable.GetString(7703), 
								System.Windows.Forms.MessageBoxButtons.OK, 
								System.Windows.Forms.MessageBoxIcon.Exclamation);
							MyForm.Close();
						}
						continue;
					}
						
					if (arg.ToLower().StartsWith(StringTable.GetString(7740)))
					{
						try
						{
							MyForm.txtInputFolder.Text = arg.Substring(8, arg.Length - 8);
						}		
						catch (Exception ex1)
						{
							System.Windows.Forms.MessageBox.Show(StringTable.GetString(7613) + arg + StringTable.GetString(7696) + ex1, 
								StringTable.GetString(7703), 
								System.Windows.Forms.MessageBoxButtons.OK, 
								System.Windows.Forms.MessageBoxIcon.Exclamation);
							MyForm.Close();
						}
						continue;
					}
					
					if (arg.ToLower().StartsWith(StringTable.GetString(7757)))
					{
						try
						{
							// The value is the text after the first 11 characters.
							string temp = arg.Substring(11, arg.Length - 11);
							// The option is checked only when the lowercased value contains one of
							// three table strings (7780, 7787 or 7796). Any other value, including
							// an empty one, unchecks it. The four switches below use the same
							// rule.
							if (-1 < temp.ToLower().IndexOf(StringTable.GetString(7780)) || -1 < temp.ToLower().IndexOf(StringTable.GetString(7787)) || -1 < temp.ToLower().IndexOf(StringTable.GetString(7796)))
							{
								MyForm.chkLocalHost.Checked = true;
							}
							else
							{
								MyForm.chkLocalHost.Checked = false;
							}
						}		
						catch (Exception ex1)
						{
							System.Windows.Forms.MessageBox.Show(StringTable.GetString(7613) + arg + StringTable.GetString(7696) + ex1, 
								StringTable.GetString(7703), 
								System.Windows.Forms.MessageBoxButtons.OK, 
								System.Windows.Forms.MessageBoxIcon.Exclamation);
							MyForm.Close();
						}
						continue;
					}
						
					if (arg.ToLower().StartsWith(StringTable.GetString(7801)))
					{
						try
						{
							string temp = arg.Substring(8, arg.Length - 8);
							if (-1 < temp.ToLower().IndexOf(StringTable.GetString(7780)) || -1 < temp.ToLower().IndexOf(StringTable.GetString(7787)) || -1 < temp.ToLower().IndexOf(StringTable.GetString(7796)))
							{
								MyForm.chkAllowDelete.Checked = true;
							}
							else
							{
								MyForm.chkAllowDelete.Checked = false;
							}
						}		
						catch (Exception ex1)
						{
							System.Windows.Forms.MessageBox.Show(StringTable.GetString(7613) + arg + StringTable.GetString(7696) + ex1, 
								StringTable.GetString(7703), 
								System.Windows.Forms.MessageBoxButtons.OK, 
								System.Windows.Forms.MessageBoxIcon.Exclamation);
							MyForm.Close();
						}
						continue;
					}
						
					if (arg.ToLower().StartsWith(StringTable.GetString(7818)))
					{
						try
						{
							string temp = arg.Substring(8, arg.Length - 8);
							if (-1 < temp.ToLower().IndexOf(StringTable.GetString(7780)) || -1 < temp.ToLower().IndexOf(StringTable.GetString(7787)) || -1 < temp.ToLower().IndexOf(StringTable.GetString(7796)))
							{
								MyForm.chkIncludeSubFolders.Checked = true;
							}
							else
							{
								MyForm.chkIncludeSubFolders.Checked = false;
							}
						}		
						catch (Exception ex1)
						{
							System.Windows.Forms.MessageBox.Show(StringTable.GetString(7613) + arg + StringTable.GetString(7696) + ex1, 
								StringTable.GetString(7703), 
								System.Windows.Forms.MessageBoxButtons.OK, 
								System.Windows.Forms.MessageBoxIcon.Exclamation);
							MyForm.Close();
						}
						continue;
					}
						
					if (arg.ToLower().StartsWith(StringTable.GetString(7837)))
					{
						try
						{
							string temp = arg.Substring(8, arg.Length - 8);
							if (-1 < temp.ToLower().IndexOf(StringTable.GetString(7780)) || -1 < temp.ToLower().IndexOf(StringTable.GetString(7787)) || -1 < temp.ToLower().IndexOf(StringTable.GetString(7796)))
							{
								MyForm.chkReReadMessages.Checked = true;
							}
							else
							{
								MyForm.chkReReadMessages.Checked = false;
							}
						}		
						catch (Exception ex1)
						{
							System.Windows.Forms.MessageBox.Show(StringTable.GetString(7613) + arg + StringTable.GetString(7696) + ex1, 
								StringTable.GetString(7703), 
								System.Windows.Forms.MessageBoxButtons.OK, 
								System.Windows.Forms.MessageBoxIcon.Exclamation);
							MyForm.Close();
						}
						continue;
					}
						
					if (arg.ToLower().StartsWith(StringTable.GetString(7854)))
					{
						try
						{
							string temp = arg.Substring(11, arg.Length - 11);
							if (-1 < temp.ToLower().IndexOf(StringTable.GetString(7780)) || -1 < temp.ToLower().IndexOf(StringTable.GetString(7787)) || -1 < temp.ToLower().IndexOf(StringTable.GetString(7796)))
							{
								MyForm.chkTurnLogOn.Checked = true;
							}
							else
							{
								MyForm.chkTurnLogOn.Checked = false;
							}
						}		
						catch (Exception ex1)
						{
							System.Windows.Forms.MessageBox.Show(StringTable.GetString(7613) + arg + StringTable.GetString(7696) + ex1, 
								StringTable.GetString(7703), 
								System.Windows.Forms.MessageBoxButtons.OK, 
								System.Windows.Forms.MessageBoxIcon.Exclamation);
							MyForm.Close();
						}
						continue;
					}
						
					if (arg.ToLower().StartsWith(StringTable.GetString(7877)))
					{
						try
						{
							MyForm.txtLogLocation.Text = arg.Substring(9, arg.Length - 9);
						}		
						catch (Exception ex1)
						{
							System.Windows.Forms.MessageBox.Show(StringTable.GetString(7613) + arg + StringTable.GetString(7696) + ex1, 
								StringTable.GetString(7703), 
								System.Windows.Forms.MessageBoxButtons.OK, 
								System.Windows.Forms.MessageBoxIcon.Exclamation);
							MyForm.Close();
						}
						continue;
					}
						
					if (arg.ToLower().StartsWith(StringTable.GetString(7896)))
					{
						try
						{
							MyForm.txtFilter.Text = arg.Substring(12, arg.Length - 12);
						}		
						catch (Exception ex1)
						{
							System.Windows.Forms.MessageBox.Show(StringTable.GetString(7613) + arg + StringTable.GetString(7696) + ex1, 
								StringTable.GetString(7703), 
								System.Windows.Forms.MessageBoxButtons.OK, 
								System.Windows.Forms.MessageBoxIcon.Exclamation);
							MyForm.Close();
						}
						continue;
					}
				}
			}

			// A switch that called Close leaves the form disposed, so Main stops here instead of
			// running it.
			if (MyForm.IsDisposed)
			{
				return;
			}

			// Runs the message loop with no main form, so the window is never shown.
			if (MyForm.QuietMode) 
			{
				Application.Run();
				return;
			}
			MyForm.WindowState = FormWindowState.Normal;
			Application.Run(MyForm);
		}
		#endregion

		/// <summary>
		/// Undoes everything StartService changed. The log path controls are re-enabled only while
		/// logging is checked, which matches chkTurnLogOn_CheckedChanged.
		/// </summary>
		void StopService()
		{
			server1.Close();
			lblStatus.Text = StringTable.GetString(4965);
			lblStatus.ForeColor = System.Drawing.Color.Black;
			btnStartService.Text = StringTable.GetString(4390);
			txtInputFolder.Enabled=true;
			btnBrowseForInputFolder.Enabled=true;
			chkAllowDelete.Enabled=true;
			chkReReadMessages.Enabled=true;
			chkIncludeSubFolders.Enabled=true;
			
			menuItem6.Enabled=true;
			menuItem4.Enabled=true;
			menuItem1.Enabled=true;
			chkLocalHost.Enabled=true;
			chkTurnLogOn.Enabled = true;
			if (chkTurnLogOn.Checked)
			{
				txtLogLocation.Enabled=true;
				button1.Enabled=true;
			}
			menuItem8.Enabled=true;
			menuItem16.Enabled=true;

			this.txtPort.Enabled=true;
			btnTestPort.Enabled=true;
	
			// notifyIcon2 and notifyIcon3 are never made visible; their icons are copied into
			// notifyIcon1 as the running and stopped images.
			notifyIcon1.Icon = notifyIcon3.Icon;
		}

		/// <summary>
		/// With chkLocalHost checked it binds to the table address 7921; otherwise it uses the
		/// port-only overload. A non-numeric port makes Int32.Parse throw, and the catch below
		/// reports it.
		/// </summary>
		void StartService()
		{
			try
			{
				if (chkLocalHost.Checked)
				{
					server1.Listen(StringTable.GetString(7921), Int32.Parse(this.txtPort.Text));
				}
				else
				{
					server1.Listen(Int32.Parse(this.txtPort.Text));
				}
				if (!QuietMode)
				{
					this.lblStatus.Text = StringTable.GetString(7940);
					this.lblStatus.ForeColor = System.Drawing.Color.Green;
					this.btnStartService.Text = StringTable.GetString(6674);
					txtInputFolder.Enabled=false;
					btnBrowseForInputFolder.Enabled=false;
					chkAllowDelete.Enabled=false;
					chkReReadMessages.Enabled=false;
					chkIncludeSubFolders.Enabled=false;
					
					menuItem6.Enabled=false;
					menuItem4.Enabled=false;
					menuItem1.Enabled=false;
					chkLocalHost.Enabled=false;
					chkTurnLogOn.Enabled = false;
					txtLogLocation.Enabled=false;
					button1.Enabled=false;
					menuItem8.Enabled=false;
					menuItem16.Enabled=false;

					this.txtPort.Enabled=false;
					btnTestPort.Enabled=false;
				}

				notifyIcon1.Icon = notifyIcon2.Icon;
			}
			catch (Exception ex) 
			{
				// One error is picked out by searching the exception text for table string 7979
				// and gets a fixed message. Any other error is shown in full.
				if (-1 < ex.ToString().IndexOf(StringTable.GetString(7979)))
				{
					System.Windows.Forms.MessageBox.Show(StringTable.GetString(8129), 
						StringTable.GetString(8361), 
						System.Windows.Forms.MessageBoxButtons.OK, 
						System.Windows.Forms.MessageBoxIcon.Exclamation);
				}
				else
				{
					System.Windows.Forms.MessageBox.Show(StringTable.GetString(8402) + ex, 
						StringTable.GetString(8489), 
						System.Windows.Forms.MessageBoxButtons.OK, 
						System.Windows.Forms.MessageBoxIcon.Exclamation);
				}
			}
		}

	
		
																						
		/// <summary>
		/// Decides between start and stop from server1.Active. Start lines are logged only if
		/// Active is true afterward, because StartService swallows its own failures.
		/// </summary>
		private void btnStartService_Click(object sender, System.EventArgs e)
		{
			if (server1.Active) 
			{
				StopService();
				RecordServiceStop();
			}
			else 
			{
				StartService();
				if (server1.Active)
				{
					RecordServiceStart();
				}
			}
		}
		
		/// <summary>
		/// Rebuilds LogFileName the same way RecordToLog does, but a failure here does not uncheck
		/// logging. The Connection then gets a snapshot of the current control values, and the port
		/// is parsed again.
		/// </summary>
		private void server1_Connection(object sender, Dart.PowerTCP.Sockets.ConnectionEventArgs e)
		{
			if (chkTurnLogOn.Checked)
			{
				try
				{
					if (!Directory.Exists(txtLogLocation.Text))
					{
						Directory.CreateDirectory(txtLogLocation.Text);
					}
					// Picks one of two file suffixes, depending on whether the folder text already
					// ends with table string 4239.
					if (txtLogLocation.Text.EndsWith(StringTable.GetString(4239)))
					{
						LogFileName = txtLogLocation.Text + StringTable.GetString(8520);
					}
					else
					{
						LogFileName = txtLogLocation.Text + StringTable.GetString(8547);
					}

				}
				catch (Exception ex10)
				{
					System.Windows.Forms.MessageBox.Show(StringTable.GetString(8576) + ex10, 
						StringTable.GetString(8683), 
						System.Windows.Forms.MessageBoxButtons.OK, 
						System.Windows.Forms.MessageBoxIcon.Exclamation);
					LogFileName = StringTable.GetString(2178);
				}
			}
			else
			{
				LogFileName = StringTable.GetString(2178);
			}
			Connection Con1 = new Connection(e.Tcp, 
				txtInputFolder.Text, 
				txtFilter.Text,
				LogFileName, 
				chkAllowDelete.Checked, 
				chkReReadMessages.Checked, 
				this.xbitwise,
				chkIncludeSubFolders.Checked, 
				Int32.Parse(this.txtPort.Text),
				this.statusBar1);
			Con1.Execute();	


			// In restricted mode the form is disabled while the register dialog is modal, then
			// closed, so only one connection is handled.
			if (true != this.xbitwise)
			{    
				PleaseRegisterForm HowAboutRegister=new PleaseRegisterForm();
				this.Enabled = false;
				System.Windows.Forms.DialogResult FormOut = HowAboutRegister.ShowDialog();
				this.Enabled = true;
				this.Close();
			}
		}

		/// <summary>
		/// The chosen path gets table string 4239 appended, which matches the trailing-suffix case
		/// used when building log paths. Setting the text also fires txtInputFolder_TextChanged.
		/// </summary>
		private void btnBrowseForInputFolder_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog FolderBrowser = new FolderBrowserDialog();
			FolderBrowser.Description=StringTable.GetString(8714);
			FolderBrowser.SelectedPath=this.txtInputFolder.Text;
			FolderBrowser.ShowNewFolderButton = false;
			DialogResult mydr = FolderBrowser.ShowDialog ();

			if (mydr == DialogResult.OK)
			{
				txtInputFolder.Text=FolderBrowser.SelectedPath+StringTable.GetString(4239);
			}
		}

		/// <summary>
		/// Only recolours the text; a missing folder does not stop the service from starting.
		/// </summary>
		private void txtInputFolder_TextChanged(object sender, System.EventArgs e)
		{
			if (Directory.Exists(this.txtInputFolder.Text))
			{
				this.txtInputFolder.ForeColor = System.Drawing.Color.Black;
			}
			else
			{
				this.txtInputFolder.ForeColor = System.Drawing.Color.Red;
			}
		}

		

		

		/// <summary>
		/// Shows the assembly name, its full version and the current year.
		/// </summary>
		private void About()
		{
			string myName=Assembly.GetExecutingAssembly().GetName().Name;
			string myVersion=Assembly.GetExecutingAssembly().GetName().Version.ToString();
			string myYear=DateTime.Now.Year.ToString();
			System.Windows.Forms.MessageBox.Show(myName + StringTable.GetString(8823) + myVersion + StringTable.GetString(8848) + myYear + StringTable.GetString(8879), 
				StringTable.GetString(10737), 
				System.Windows.Forms.MessageBoxButtons.OK, 
				System.Windows.Forms.MessageBoxIcon.Information);
		}

		/* File Menu */
		private void mnuAbout_Click(object sender, System.EventArgs e)
		{
			About();
		}

		/// <summary>
		/// Builds the title version as Major, Minor and Build joined by table string 4220. In
		/// restricted mode it forces four options to fixed values and disables them.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			Version myVersion = Assembly.GetExecutingAssembly().GetName().Version;
			string myVersionText = myVersion.Major.ToString() + StringTable.GetString(4220)
				+ myVersion.Minor.ToString() + StringTable.GetString(4220)
				+ myVersion.Build.ToString();
			if (xbitwise)
			{
				this.menuItem3.Visible=false;
				this.Text=StringTable.GetString(10748) + myVersionText;
			}
			else
			{
				this.chkIncludeSubFolders.Checked=false;
				this.chkIncludeSubFolders.Enabled=false;
				this.chkReReadMessages.Checked=true;
				this.chkReReadMessages.Enabled=false;
				this.chkLocalHost.Checked=true;
				this.chkLocalHost.Enabled=false;
				this.chkAllowDelete.Checked=false;
				this.chkAllowDelete.Enabled=false;
				this.Text = StringTable.GetString(10807) + myVersionText + StringTable.GetString(10856);
			}
		
			notifyIcon1.Visible = false;

			// Form1_Shown fires after Load, so the autorun path finds server1 already created.
			server1 = new Server(); 
			server1.Connection += new ConnectionEventHandler(server1_Connection);
		}

	

		/// <summary>
		/// Opens the input folder through the shell.
		/// </summary>
		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start(txtInputFolder.Text);					
		}

		private void menuItem7_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process p = System.Diagnostics.Process.Start(StringTable.GetString(10861));					
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process p = System.Diagnostics.Process.Start(StringTable.GetString(7446));
		}

		/// <summary>
		/// Shows the tray icon before hiding, so the hidden window can still be reached.
		/// </summary>
		private void menuItem8_Click(object sender, System.EventArgs e)
		{
			notifyIcon1.Visible = true;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			Hide();	
		}

		/// <summary>
		/// Every resize makes the tray icon visible, including a restore. For that reason menuItem9
		/// and the double-click handler hide the icon only after setting WindowState to Normal.
		/// </summary>
		private void Form1_Resize(object sender, System.EventArgs e)
		{
			if(FormWindowState.Minimized==this.WindowState) 
			{
				Hide();
			}

			try
			{
				if (notifyIcon1!=null)
				{
					notifyIcon1.Visible = true;
				}
			}
			catch {}
		}

		private void menuItem9_Click(object sender, System.EventArgs e)
		{
			Show();
			this.WindowState = System.Windows.Forms.FormWindowState.Normal;
			if (notifyIcon1!=null)
			{
				notifyIcon1.Visible = false;
			}
		}

		private void menuItem12_Click(object sender, System.EventArgs e)
		{
			About();
		}

		private void menuItem10_Click(object sender, System.EventArgs e)
		{
			this.StopService();
			RecordServiceStop();
		}
		
		/// <summary>
		/// The same text goes to the status bar and to the tray tooltip.
		/// </summary>
		private void RecordServiceStop()
		{
			statusBar1.Text = notifyIcon1.Text= StringTable.GetString(10932);
			RecordToLog(StringTable.GetString(10979) + System.DateTime.Now.ToShortDateString() + StringTable.GetString(1443) + System.DateTime.Now.ToLongTimeString());
		}

		/// <summary>
		/// Writes a header, the title, a timestamp and each option value, one line per RecordToLog
		/// call.
		/// </summary>
		private void RecordServiceStart()
		{	
			RecordToLog(StringTable.GetString(11010));
			RecordToLog(this.Text);
			RecordToLog(StringTable.GetString(11140) + System.DateTime.Now.ToShortDateString() + StringTable.GetString(1443) + System.DateTime.Now.ToLongTimeString());
			RecordToLog(StringTable.GetString(11173));
			RecordToLog(StringTable.GetString(11192) + this.txtInputFolder.Text);
			RecordToLog(StringTable.GetString(11219) + this.chkAllowDelete.Checked.ToString());
			RecordToLog(StringTable.GetString(11246) + this.chkIncludeSubFolders.Checked.ToString());
			RecordToLog(StringTable.GetString(11287) + this.chkLocalHost.Checked.ToString());
			RecordToLog(StringTable.GetString(11320) + this.chkReReadMessages.Checked.ToString());
			RecordToLog(StringTable.GetString(11355) + this.txtPort.Text);
			RecordToLog(StringTable.GetString(11386) + this.txtLogLocation.Text);
			statusBar1.Text = notifyIcon1.Text= StringTable.GetString(11413);
		}
		
		/// <summary>
		/// The tray start item follows the same start-then-log sequence as the button.
		/// </summary>
		private void menuItem11_Click(object sender, System.EventArgs e)
		{
			StartService();
			if (server1.Active)
			{
				RecordServiceStart();
			}
		}
		
		private void menuItem15_Click(object sender, System.EventArgs e)
		{
			Close();		
		}

		private void notifyIcon1_DoubleClick(object sender, System.EventArgs e)
		{
			Show();
			this.WindowState = System.Windows.Forms.FormWindowState.Normal;
			notifyIcon1.Visible = false;		
		}

		/// <summary>
		/// Logs a header, asks for confirmation, finds a profile folder, creates a uniquely named
		/// output folder, then runs the mboxPack dialog. Every early return skips the closing log
		/// lines at the end.
		/// </summary>
		private void menuItem17_Click(object sender, System.EventArgs e)
		{
			RecordToLog(StringTable.GetString(11452));
			RecordToLog(StringTable.GetString(11628) + System.DateTime.Now.ToShortDateString() + StringTable.GetString(1443) + System.DateTime.Now.ToLongTimeString());
			MessageCount = 0;
			DialogResult dsr;
			dsr = MessageBox.Show(StringTable.GetString(11709), 
				StringTable.GetString(3792), 
				System.Windows.Forms.MessageBoxButtons.YesNo, 
				System.Windows.Forms.MessageBoxIcon.Exclamation);
			if (dsr == DialogResult.Yes) 
			{
				try 
				{	
					// The install path is an environment variable plus a fixed table suffix; if
					// the variable is unset the concatenation still yields a path.
					ThunderbirdInstallFolder = Environment.GetEnvironmentVariable(StringTable.GetString(11906)) + StringTable.GetString(11921);
					ThunderbirdProfilesFolder = ThunderbirdInstallFolder + StringTable.GetString(11948);
					string [] dirs=Directory.GetDirectories(ThunderbirdProfilesFolder,StringTable.GetString(11967));
					// Takes the last matching directory in the order GetDirectories returns. With
					// no match the array is empty, index -1 throws, and the catch below reports
					// it.
					ThunderbirdSelectedFolder = dirs[dirs.Length-1] + StringTable.GetString(11986);
				} 
				catch (Exception ext) 
				{
					System.Windows.Forms.MessageBox.Show(StringTable.GetString(12027), 
						StringTable.GetString(3792), 
						System.Windows.Forms.MessageBoxButtons.OK, 
						System.Windows.Forms.MessageBoxIcon.Information);
					RecordToLog(StringTable.GetString(12134) + ext);
					return;
				}
				
				RecordToLog(StringTable.GetString(12247) + ThunderbirdSelectedFolder);
	
				if (Directory.Exists(ThunderbirdSelectedFolder)) 
				{
					string certainname=StringTable.GetString(12300);
					// If the default name is taken, GetCertainDirName returns a numbered name that
					// is not.
					if (Directory.Exists(ThunderbirdSelectedFolder + StringTable.GetString(4239) + certainname))
					{
						certainname=this.GetCertainDirName(ThunderbirdSelectedFolder, certainname);
					}
					ThunderbirdOutputFolder = ThunderbirdSelectedFolder + StringTable.GetString(4239) + certainname;
					RecordToLog(StringTable.GetString(12327) + ThunderbirdOutputFolder);
					try 
					{
						Directory.CreateDirectory(ThunderbirdOutputFolder);
						// Any existing file at the output path with table string 12376 removed,
						// plus suffix 12385, is deleted before packing.
						if (File.Exists(ThunderbirdOutputFolder.Replace(StringTable.GetString(12376), "") + StringTable.GetString(12385)))
						{
							File.Delete(ThunderbirdOutputFolder.Replace(StringTable.GetString(12376), "") + StringTable.GetString(12385));
						}
					}
					catch 
					{
						System.Windows.Forms.MessageBox.Show(StringTable.GetString(12394), 
							StringTable.GetString(3792), 
							System.Windows.Forms.MessageBoxButtons.OK, 
							System.Windows.Forms.MessageBoxIcon.Information);
						return;
					}
				}
				else
				{
					MessageBox.Show(StringTable.GetString(12027), StringTable.GetString(3792), MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				RecordToLog(StringTable.GetString(12505) + this.txtInputFolder.Text);				
				// The output path with table string 12376 removed is passed twice; 25 is the same
				// limit that MessageCount is compared with below.
				mboxPack.mboxPack np=new mboxPack.mboxPack(LogFileName, 
					this.txtInputFolder.Text,
					ThunderbirdOutputFolder.Replace(StringTable.GetString(12376), ""), 
					ThunderbirdOutputFolder.Replace(StringTable.GetString(12376), ""), 
					this.statusBar1,
					25,
					xbitwise,
					StringTable.GetString(6626),
					StringTable.GetString(12530));

				// Disabling the form keeps it from taking input while the packing dialog is open.
				this.Enabled = false;
				np.ShowDialog();
				this.Enabled = true;
				if ((MessageCount > 25) && (true != this.xbitwise))
				{
					PleaseRegisterForm HowAboutRegister=new PleaseRegisterForm();
					this.Enabled = false;
					System.Windows.Forms.DialogResult FormOut2 = HowAboutRegister.ShowDialog();
					this.Enabled = true;
					Close();
				}
				
				MessageBox.Show(StringTable.GetString(13176), StringTable.GetString(3792), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				MessageBox.Show(StringTable.GetString(13380), StringTable.GetString(3792), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			// Reached after both the Yes and No answers, so every completed run ends with the same
			// closing lines.
			RecordToLog(StringTable.GetString(3266));
			RecordToLog(StringTable.GetString(13413) + System.DateTime.Now.ToShortDateString() + StringTable.GetString(1443) + System.DateTime.Now.ToLongTimeString());
			RecordToLog(StringTable.GetString(11452));
		}

		/// <summary>
		/// Returns a full path. If outpath, separator and filename already exists, it tries name,
		/// 13498, n, 13501 and extension for n = 1, 2 and so on. Example: if "a.eml" and its n=1
		/// variant both exist, the n=2 variant is returned.
		/// </summary>
		private string GetCertainFileName(string outpath, string filename)
		{
			if (File.Exists(outpath + StringTable.GetString(4239) + filename)) 
			{
				string certainname;
				int number=1;
				//increment certain value
				while(true) 
				{
					certainname=outpath+StringTable.GetString(4239)+Path.GetFileNameWithoutExtension(filename)+StringTable.GetString(13498)+number+StringTable.GetString(13501)+Path.GetExtension(filename);
					if (File.Exists(certainname)) 
					{
						number++;
					}
					else
					{
						break;
					}
				}
				return certainname;
			}
			else
			{
				return outpath + StringTable.GetString(4239) + filename;
			}
		}

		/// <summary>
		/// Unlike GetCertainFileName, this returns only the name, and the caller prefixes the path.
		/// Example: if "x" and "x" plus table string 6645 plus "1" both exist under outpath, it
		/// returns "x" plus 6645 plus "2".
		/// </summary>
		private string GetCertainDirName(string outpath, string filename)
		{
			if (Directory.Exists(outpath + StringTable.GetString(4239) + filename)) 
			{
				string certainname, certainpath;
				int number=1;
				//increment certain value
				while(true) 
				{
					certainname=Path.GetFileNameWithoutExtension(filename)+StringTable.GetString(6645)+number+Path.GetExtension(filename);
					certainpath=outpath+StringTable.GetString(4239)+certainname;
					if (Directory.Exists(certainpath)) 
					{
						number++;
					}
					else
					{
						break;
					}
				}
				return certainname;
			}
			else
			{
				return Path.GetFileNameWithoutExtension(filename)+Path.GetExtension(filename);
			}
		}
		
		/// <summary>
		/// Rebuilds LogFileName on every call, so a change to txtLogLocation takes effect on the
		/// next line. If the folder cannot be created, logging is unchecked so later calls return
		/// at once. Each line opens, appends and closes the file.
		/// </summary>
		public void RecordToLog(string outline)
		{	
			if (chkTurnLogOn.Checked)
			{
				try
				{
					if (!Directory.Exists(txtLogLocation.Text))
					{
						Directory.CreateDirectory(txtLogLocation.Text);
					}
					if (txtLogLocation.Text.EndsWith(StringTable.GetString(4239)))
					{
						LogFileName = txtLogLocation.Text + StringTable.GetString(8520);
					}
					else
					{
						LogFileName = txtLogLocation.Text + StringTable.GetString(8547);
					}

				}
				catch (Exception ex10)
				{
					System.Windows.Forms.MessageBox.Show(StringTable.GetString(8576) + ex10, 
						StringTable.GetString(8683), 
						System.Windows.Forms.MessageBoxButtons.OK, 
						System.Windows.Forms.MessageBoxIcon.Exclamation);
					LogFileName=StringTable.GetString(2178);
					chkTurnLogOn.Checked=false;
					return;
				}
			}
			else
			{
				LogFileName=StringTable.GetString(2178);
				return;
			}
	
			// Guards against a derived path equal to the no-log marker.
			if (LogFileName==StringTable.GetString(2178))
			{
				return;
			}
			else
			{
				try
				{
					// Opening per line in append mode keeps no file handle between calls; write
					// errors are swallowed below.
					System.IO.StreamWriter sw = new System.IO.StreamWriter(LogFileName, true);
					sw.WriteLine(outline);
					sw.Close();
					this.Refresh();
				}
					
				catch
				{
				}
			}
			return;
		}

		/// <summary>
		/// Keeps the log path controls usable only while logging is on.
		/// </summary>
		private void chkTurnLogOn_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkTurnLogOn.Checked)
			{
				txtLogLocation.Enabled=true;
				button1.Enabled=true;
			}
			else
			{
				txtLogLocation.Enabled=false;
				button1.Enabled=false;
			}
		}

		/// <summary>
		/// Like the input browser, it appends table string 4239, so the log path takes the
		/// trailing-suffix branch.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog LogFolderBrowser = new FolderBrowserDialog();
			LogFolderBrowser.Description=StringTable.GetString(13504);
			LogFolderBrowser.SelectedPath=this.txtLogLocation.Text;
			LogFolderBrowser.ShowNewFolderButton = false;
			DialogResult mydr = LogFolderBrowser.ShowDialog ();

			if (mydr == DialogResult.OK)
			{
				txtLogLocation.Text=LogFolderBrowser.SelectedPath+StringTable.GetString(4239);
			}
		}

		/// <summary>
		/// Any exception while checking the path also marks the text red.
		/// </summary>
		private void txtLogLocation_TextChanged(object sender, System.EventArgs e)
		{
			try
			{
				if (Directory.Exists(this.txtLogLocation.Text))
				{
					this.txtLogLocation.ForeColor = System.Drawing.Color.Black;
				}
				else
				{
					this.txtLogLocation.ForeColor = System.Drawing.Color.Red;
				}
			}
			catch
			{
				this.txtLogLocation.ForeColor = System.Drawing.Color.Red;
			}
		}

		/// <summary>
		/// Uses the same suffix choice as RecordToLog, so it opens the file that logging writes to.
		/// A missing file, or any error, gives the same message.
		/// </summary>
		private void menuItem19_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (txtLogLocation.Text.EndsWith(StringTable.GetString(4239)))
				{
					if (File.Exists(txtLogLocation.Text+StringTable.GetString(8520)))
					{
						System.Diagnostics.Process p = System.Diagnostics.Process.Start(txtLogLocation.Text+StringTable.GetString(8520));
					}
					else
					{
						MessageBox.Show(StringTable.GetString(13652), StringTable.GetString(13731), MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				else if (File.Exists(txtLogLocation.Text+StringTable.GetString(8547)))
				{
					System.Diagnostics.Process p = System.Diagnostics.Process.Start(txtLogLocation.Text+StringTable.GetString(8547));
				}
				else
				{
					MessageBox.Show(StringTable.GetString(13652), StringTable.GetString(13731), MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch
			{
				MessageBox.Show(StringTable.GetString(13652), StringTable.GetString(13731), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			return;
		}

		/// <summary>
		/// Binds and releases at once to see whether the port is free. The button is disabled while
		/// the service runs, so this never closes an active listener. A non-numeric port also ends
		/// in the failure message.
		/// </summary>
		private void btnTestPort_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (chkLocalHost.Checked)
				{
					server1.Listen(StringTable.GetString(7921), Int32.Parse(this.txtPort.Text));
				}
				else
				{
					server1.Listen(Int32.Parse(this.txtPort.Text));
				}
				server1.Close();
			}
			catch (Exception)
			{
				MessageBox.Show(StringTable.GetString(13760));
				return;
			}
			MessageBox.Show(StringTable.GetString(13902));
			return;
		}

		/// <summary>
		/// Hides to the tray, then starts. Unlike the button and tray paths, this path writes no
		/// start lines to the log.
		/// </summary>
		private void Form1_Shown(object sender, System.EventArgs e)
		{
			if (DoAutoRun)
			{
				this.menuItem8_Click(sender, e);
				StartService();
			}
		}
	}
}

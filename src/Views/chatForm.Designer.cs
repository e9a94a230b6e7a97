using System;

namespace BelraTro.ReallySimpleIM
{
  partial class chatForm : IDisposable
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        network.Dispose();
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
      GC.SuppressFinalize(this);
    }

    void IDisposable.Dispose()
    {
      Dispose(true);
    }

    ~chatForm()
    {
      Dispose(false);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(chatForm));
      this.userContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.sendPrivateMessageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.splitContainer3 = new System.Windows.Forms.SplitContainer();
      this.chatRichTextBox = new System.Windows.Forms.RichTextBox();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.userListView = new System.Windows.Forms.ListView();
      this.label1 = new System.Windows.Forms.Label();
      this.splitContainer2 = new System.Windows.Forms.SplitContainer();
      this.messageRichTextBox = new System.Windows.Forms.RichTextBox();
      this.sendMessageButton = new System.Windows.Forms.Button();
      this.messageNotificationTimer = new System.Windows.Forms.Timer(this.components);
      this.userContextMenuStrip.SuspendLayout();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.splitContainer3.Panel1.SuspendLayout();
      this.splitContainer3.Panel2.SuspendLayout();
      this.splitContainer3.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.splitContainer2.Panel1.SuspendLayout();
      this.splitContainer2.Panel2.SuspendLayout();
      this.splitContainer2.SuspendLayout();
      this.SuspendLayout();
      //
      // userContextMenuStrip
      //
      this.userContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.sendPrivateMessageToolStripMenuItem});
      this.userContextMenuStrip.Name = "userContextMenuStrip";
      this.userContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.userContextMenuStrip.ShowImageMargin = false;
      this.userContextMenuStrip.Size = new System.Drawing.Size(167, 26);
      this.userContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.userContextMenuStrip_Opening);
      //
      // sendPrivateMessageToolStripMenuItem
      //
      this.sendPrivateMessageToolStripMenuItem.Name = "sendPrivateMessageToolStripMenuItem";
      this.sendPrivateMessageToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
      this.sendPrivateMessageToolStripMenuItem.Text = "Send Private Message";
      this.sendPrivateMessageToolStripMenuItem.Click += new System.EventHandler(this.sendPrivateMessageToolStripMenuItem_Click);
      //
      // splitContainer1
      //
      this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
      this.splitContainer1.Location = new System.Drawing.Point(10, 9);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
      //
      // splitContainer1.Panel1
      //
      this.splitContainer1.Panel1.Controls.Add(this.splitContainer3);
      //
      // splitContainer1.Panel2
      //
      this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
      this.splitContainer1.Size = new System.Drawing.Size(438, 174);
      this.splitContainer1.SplitterDistance = 137;
      this.splitContainer1.TabIndex = 1;
      //
      // splitContainer3
      //
      this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer3.Location = new System.Drawing.Point(0, 0);
      this.splitContainer3.Name = "splitContainer3";
      //
      // splitContainer3.Panel1
      //
      this.splitContainer3.Panel1.Controls.Add(this.chatRichTextBox);
      //
      // splitContainer3.Panel2
      //
      this.splitContainer3.Panel2.Controls.Add(this.tableLayoutPanel1);
      this.splitContainer3.Size = new System.Drawing.Size(438, 137);
      this.splitContainer3.SplitterDistance = 308;
      this.splitContainer3.TabIndex = 1;
      //
      // chatRichTextBox
      //
      this.chatRichTextBox.BackColor = System.Drawing.SystemColors.Window;
      this.chatRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chatRichTextBox.Location = new System.Drawing.Point(0, 0);
      this.chatRichTextBox.Name = "chatRichTextBox";
      this.chatRichTextBox.ReadOnly = true;
      this.chatRichTextBox.Size = new System.Drawing.Size(308, 137);
      this.chatRichTextBox.TabIndex = 0;
      this.chatRichTextBox.Text = "Welcome to {0}!\n\nTo change your name type: /name <new name>\nThe boss mode key is Insert.\n\n";
      this.chatRichTextBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.chatRichTextBox_LinkClicked);
      //
      // tableLayoutPanel1
      //
      this.tableLayoutPanel1.ColumnCount = 1;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.Controls.Add(this.userListView, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 2;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.Size = new System.Drawing.Size(126, 137);
      this.tableLayoutPanel1.TabIndex = 1;
      //
      // userListView
      //
      this.userListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
      this.userListView.ContextMenuStrip = this.userContextMenuStrip;
      this.userListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.userListView.Location = new System.Drawing.Point(3, 16);
      this.userListView.MultiSelect = false;
      this.userListView.Name = "userListView";
      this.userListView.ShowGroups = false;
      this.userListView.ShowItemToolTips = true;
      this.userListView.Size = new System.Drawing.Size(120, 118);
      this.userListView.TabIndex = 0;
      this.userListView.UseCompatibleStateImageBehavior = false;
      this.userListView.View = System.Windows.Forms.View.List;
      //
      // label1
      //
      this.label1.AutoSize = true;
      this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.label1.Location = new System.Drawing.Point(3, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(120, 13);
      this.label1.TabIndex = 1;
      this.label1.Text = "In this chat:";
      //
      // splitContainer2
      //
      this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer2.Location = new System.Drawing.Point(0, 0);
      this.splitContainer2.Name = "splitContainer2";
      //
      // splitContainer2.Panel1
      //
      this.splitContainer2.Panel1.Controls.Add(this.messageRichTextBox);
      //
      // splitContainer2.Panel2
      //
      this.splitContainer2.Panel2.Controls.Add(this.sendMessageButton);
      this.splitContainer2.Size = new System.Drawing.Size(438, 33);
      this.splitContainer2.SplitterDistance = 356;
      this.splitContainer2.TabIndex = 0;
      //
      // messageRichTextBox
      //
      this.messageRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.messageRichTextBox.MaxLength = 8000;
      this.messageRichTextBox.Location = new System.Drawing.Point(0, 0);
      this.messageRichTextBox.Name = "messageRichTextBox";
      this.messageRichTextBox.Size = new System.Drawing.Size(356, 33);
      this.messageRichTextBox.TabIndex = 0;
      this.messageRichTextBox.Text = "";
      this.messageRichTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.messageRichTextBox_KeyDown);
      this.messageRichTextBox.TextChanged += new System.EventHandler(this.messageRichTextBox_TextChanged);
      //
      // sendMessageButton
      //
      this.sendMessageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
      this.sendMessageButton.Enabled = false;
      this.sendMessageButton.Location = new System.Drawing.Point(2, 2);
      this.sendMessageButton.Name = "sendMessageButton";
      this.sendMessageButton.Size = new System.Drawing.Size(74, 29);
      this.sendMessageButton.TabIndex = 0;
      this.sendMessageButton.Text = "Send";
      this.sendMessageButton.UseVisualStyleBackColor = true;
      this.sendMessageButton.Click += new System.EventHandler(this.sendMessageButton_Click);
      //
      // messageNotificationTimer
      //
      this.messageNotificationTimer.Interval = 150;
      this.messageNotificationTimer.Tick += new System.EventHandler(this.messageNotificationTimer_Tick);
      //
      // chatForm
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(456, 191);
      this.Controls.Add(this.splitContainer1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "chatForm";
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.chatForm_Paint);
      this.Shown += new System.EventHandler(this.chatForm_Shown);
      this.userContextMenuStrip.ResumeLayout(false);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      this.splitContainer1.ResumeLayout(false);
      this.splitContainer3.Panel1.ResumeLayout(false);
      this.splitContainer3.Panel2.ResumeLayout(false);
      this.splitContainer3.ResumeLayout(false);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.splitContainer2.Panel1.ResumeLayout(false);
      this.splitContainer2.Panel2.ResumeLayout(false);
      this.splitContainer2.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.ContextMenuStrip userContextMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem sendPrivateMessageToolStripMenuItem;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.SplitContainer splitContainer3;
    private System.Windows.Forms.RichTextBox chatRichTextBox;
    private System.Windows.Forms.ListView userListView;
    private System.Windows.Forms.SplitContainer splitContainer2;
    private System.Windows.Forms.RichTextBox messageRichTextBox;
    private System.Windows.Forms.Button sendMessageButton;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Timer messageNotificationTimer;
  }
}

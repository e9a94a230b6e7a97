/*
 * Connects a NetworkProvider to the chat window: provider events append text to the chat box and
 * keep the user list in sync, and each handler goes through InvokeIfRequired because these events
 * may be raised off the UI thread. The network is started on the first Paint, after the form's
 * handle exists. While the form lacks focus, AddToChat starts a timer that scrolls the new text
 * through the title bar and then flashes the window. Insert is registered as a hot key when the
 * handle is created, toggles visibility in WndProc and is unregistered in DestroyHandle.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;

namespace BelraTro.ReallySimpleIM
{
  internal sealed partial class chatForm : Form
  {
    /// <summary>
    /// Makes chatForm_Paint start the network only once, however often the form repaints.
    /// </summary>
    private bool firstPaint = true;

    internal chatForm()
    {
      InitializeComponent();

      SetWindowTitle();

      // The designer text holds a {0} placeholder that is filled here with the product name; it
      // has no other braces, so Format cannot throw on it.
      chatRichTextBox.Text = string.Format(CultureInfo.CurrentCulture, chatRichTextBox.Text, new object[] { Application.ProductName });

      // Created after InitializeComponent; the Dispose override in the designer part disposes it
      // along with the components.
      network = new NetworkProvider();
      network.UserStatusChanged += new EventHandler<UserStatusChangedEventArgs>(network_UserStatusChanged);
      network.MessageReceived += new EventHandler<MessageReceivedEventArgs>(network_MessageReceived);
      network.UserNameChanged += new EventHandler<UserNameChangedEventArgs>(network_UserNameChanged);
      network.NetworkAvailabilityChanged += new EventHandler<NetworkAvailabilityChangedEventArgs>(network_NetworkAvailabilityChanged);
    }

    private void chatForm_Paint(object sender, PaintEventArgs e)
    {
      if (!firstPaint) return;

      // Starting here rather than in the constructor means the handle exists, so BeginInvoke in
      // InvokeIfRequired can marshal early events.
      network.Start();

      firstPaint = false;
    }

    private void network_NetworkAvailabilityChanged(object sender, NetworkAvailabilityChangedEventArgs e)
    {
      this.InvokeIfRequired(() =>
      {
        messageRichTextBox.ReadOnly = !e.NetworkAvailable;
        userListView.Enabled = e.NetworkAvailable;

        // Recomputes the Send button's state for the new availability; that handler ignores its
        // arguments, so nulls are fine.
        messageRichTextBox_TextChanged(null, null);

        if (e.NetworkAvailable)
        {
          AddToChat("Network is available.\n");

          messageRichTextBox.BackColor = SystemColors.Window;
          chatRichTextBox.BackColor = SystemColors.Window;
        }
        else
        {
          AddToChat("Network is not available.\n");

          messageRichTextBox.BackColor = SystemColors.Control;
          chatRichTextBox.BackColor = SystemColors.Control;
        }
      });
    }

    private void SetWindowTitle()
    {
      // Also used by the timer tick to restore the normal title once the scrolling notification
      // ends.
      this.Text = String.Format(
        CultureInfo.InvariantCulture,
        "{0} (debug: {1})",
        Application.ProductName,
        Assembly.GetCallingAssembly().GetName().Version
      );
    }

    /// <summary>
    /// Every list item whose Tag equals the renamed user is relabelled, not just the first.
    /// </summary>
    private void network_UserNameChanged(object sender, UserNameChangedEventArgs e) { this.InvokeIfRequired(() => { AddToChat("\"{0}\" is now \"{1}\"\n", e.OldName, e.NewName); foreach (ListViewItem li in userListView.Items) if (((User)li.Tag).Equals(e.User)) li.Text = e.NewName; }); }
    private void network_MessageReceived(object sender, MessageReceivedEventArgs e) { this.InvokeIfRequired(() => { if (e.Unicast) AddToChat("{0} says to you:\n{1}\n", e.User.Name, e.MessageText); else AddToChat("{0} says:\n{1}\n", e.User.Name, e.MessageText); }); }

    private void AddToChat(string format, params object[] args)
    {
      AddToChat(string.Format(CultureInfo.CurrentCulture, format, args));
    }

    private void AddToChat(string item)
    {
      chatRichTextBox.AppendText(item);

      // Moving the caret to the last character and scrolling keeps the newest text in view.
      chatRichTextBox.Select(chatRichTextBox.Text.Length - 1, 0);
      chatRichTextBox.ScrollToCaret();

      if (!IsActive())
      {
        // Newlines become spaces so the text fits on one title line; the trailing separator marks
        // where the scroll wraps around.
        messageNotificationTimer.Tag = item.Replace("\n", " ") + " *** ";
        // A null sender resets the scroll position and shows the first frame at once, before the
        // first timer interval elapses.
        messageNotificationTimer_Tick(null, null);
        messageNotificationTimer.Start();
      }
    }

    /// <summary>
    /// Scroll position in the notification text, also used to count through the flashing phase.
    /// </summary>
    private int currentchar = 0;

    private void messageNotificationTimer_Tick(object sender, EventArgs e)
    {
      if (IsActive())
      {
        messageNotificationTimer.Stop();
        SetWindowTitle();
      }
      else
      {
        if (sender == null)
          currentchar = 0;

        string tag = (string)messageNotificationTimer.Tag;

        // Two phases, for example with a 10-character tag: while currentchar is at most 20 it
        // steps by 2 every 150 ms, rotating the title; after that, up to 100, it flashes every 657
        // ms. Past that, ticks do nothing until the form is active again.
        if (currentchar <= tag.Length * 2)
        {
          messageNotificationTimer.Interval = 150;

          char[] newstring = new char[tag.Length];

          for (int i = 0; i < newstring.Length; i++)
            newstring[i] = tag[(i + currentchar) % tag.Length];

          Text = new string(newstring).Trim();

          currentchar += 2;
        }
        else if (currentchar <= tag.Length * 10)
        {
          messageNotificationTimer.Interval = 657;

          try { SafeNativeMethods.FlashWindow(this.Handle, currentchar / tag.Length < messageNotificationTimer.Interval * 3); }
          catch (DllNotFoundException) { } // not on NT/2000/XP/2003
          catch (EntryPointNotFoundException) { } // not on 98/ME

          // Setting MaxValue ends both phases after a single flash; otherwise it steps by the tag
          // length, giving about eight flashes.
          if (IsWindows7OrGreater())
            currentchar = Int32.MaxValue;
          else
            currentchar += tag.Length;
        }
      }
    }

    private static bool IsWindows7OrGreater()
    {
      // True only on the NT platform at version 6.1 or later.
      return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 1);
    }

    private void sendMessageButton_Click(object sender, EventArgs e)
    {
      const string cmd = "/name ";

      // The prefix is matched case-insensitively and the trimmed remainder becomes the new name;
      // anything else is broadcast.
      if (messageRichTextBox.Text.StartsWith(cmd, StringComparison.CurrentCultureIgnoreCase))
        network.UserName = messageRichTextBox.Text.Substring(cmd.Length).Trim();
      else
        network.SendMessage(messageRichTextBox.Text);

      // Clearing raises TextChanged, which disables Send again.
      messageRichTextBox.Clear();
    }

    private void messageRichTextBox_TextChanged(object sender, EventArgs e)
    {
      sendMessageButton.Enabled = network.NetworkAvailable && messageRichTextBox.Text != string.Empty;
    }

    private void messageRichTextBox_KeyDown(object sender, KeyEventArgs e)
    {
      // Enter sends, while Shift+Enter or Ctrl+Enter insert a line break; the key press is
      // suppressed even when sending is disabled.
      if (e.KeyCode == Keys.Return && !e.Shift && !e.Control)
      {
        e.SuppressKeyPress = true;

        if (sendMessageButton.Enabled)
          sendMessageButton_Click(sender, new EventArgs());
      }
    }

    private void sendPrivateMessageToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Relies on the Opening handler, which cancels the menu with no selection and disables the
      // item without text or network.
      network.SendMessage(messageRichTextBox.Text, userListView.SelectedItems[0].Tag as User);
      // The User object itself is formatted here, so its ToString appears, not its Name.
      AddToChat("Message to {0}:\n{1}\n", userListView.SelectedItems[0].Tag as User, messageRichTextBox.Text);
      messageRichTextBox.Clear();
    }

    private void userContextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
      if (userListView.SelectedItems.Count == 0)
        e.Cancel = true;
      else
      {
        sendPrivateMessageToolStripMenuItem.Text = string.Format(CultureInfo.CurrentCulture, "Send message to {0}", ((User)userListView.SelectedItems[0].Tag).Name);
        sendPrivateMessageToolStripMenuItem.Enabled = network.NetworkAvailable && messageRichTextBox.Text != string.Empty;
      }
    }

    private void network_UserStatusChanged(object sender, UserStatusChangedEventArgs e)
    {
      this.InvokeIfRequired(() =>
      {
        switch (e.NewStatus)
        {
          case UserStatus.Online:
            AddToChat("\"{0}\" is now online.\n", e.User);

            ListViewItem li = new ListViewItem();
            li.Text = e.User.Name;
            li.ToolTipText = e.User.ToString();
            li.Tag = e.User;

            userListView.Items.Add(li);

            li.EnsureVisible();
            break;

          case UserStatus.Offline:
            AddToChat("\"{0}\" is now offline.\n", e.User);

            foreach (ListViewItem li2 in userListView.Items)
              if (((User)li2.Tag).Equals(e.User)) li2.Remove();
            break;

          default:
            Debug.Fail("UserStatus Unknown");
            break;
        }
      });
    }

    private NetworkProvider network;

    private void chatForm_Shown(object sender, EventArgs e)
    {
      messageRichTextBox.Focus();
    }

    private bool hotKeyRegistered = false;

    [DebuggerHidden]
    protected override void WndProc(ref System.Windows.Forms.Message m)
    {
      // Only a hot key message with this id toggles visibility; every other message goes to the
      // base handler.
      if (m.Msg == SafeNativeMethods.WmHotKey && (int)m.WParam == SafeNativeMethods.HotKeyId)
        InvokeIfRequired(() => this.Visible = !this.Visible);
      else
        base.WndProc(ref m);
    }

    internal void InvokeIfRequired(MethodInvoker m)
    {
      // During teardown nothing runs; off the UI thread the delegate is queued with BeginInvoke
      // and returns at once, otherwise it runs inline.
      if (Disposing) return;

      if (this.InvokeRequired)
        BeginInvoke(m);
      else
        m();
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      try
      {
        SafeNativeMethods.RegisterHotKey(this.Handle, Keys.Insert);
        hotKeyRegistered = true;
      }
      catch (Win32Exception ex)
      {
        // Only an already-registered error is reported in the chat; any other Win32 error
        // propagates.
        if (ex.NativeErrorCode == SafeNativeMethods.ERROR_HOTKEY_ALREADY_REGISTERED)
          InvokeIfRequired(() => AddToChat("Registering Boss Mode Key failed because it is already registered.\n"));
        else
          throw;
      }
      catch (DllNotFoundException) // not on NT/2000/XP/2003+
      {
        InvokeIfRequired(() => AddToChat("Registering Boss Mode Key failed because it is not supported by your OS. (Code A)\n"));
      }
      catch (EntryPointNotFoundException) // not on 98/ME
      {
        InvokeIfRequired(() => AddToChat("Registering Boss Mode Key failed because it is not supported by your OS. (Code B)\n"));
      }

      base.OnHandleCreated(e);
    }

    protected override void DestroyHandle()
    {
      // Unregisters only when OnHandleCreated succeeded in registering.
      if (hotKeyRegistered)
        SafeNativeMethods.UnregisterHotKey(this.Handle);

      base.DestroyHandle();
    }

    private bool IsActive()
    {
      ContainerControl container = this;

      Control activeControl = null;

      // Follows ActiveControl down through nested containers to the innermost active control.
      while (container != null)
      {
        activeControl = container.ActiveControl;

        container = activeControl as ContainerControl;
      }

      // With no active control the form counts as active; otherwise the innermost control must
      // hold focus.
      return activeControl == null || activeControl.Focused;
    }

    private void chatRichTextBox_LinkClicked(object sender, LinkClickedEventArgs e)
    {
      Uri link;
      // Only absolute http, https, ftp and mailto links are opened; any other link is ignored.
      if (Uri.TryCreate(e.LinkText, UriKind.Absolute, out link) &&
          (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps || link.Scheme == Uri.UriSchemeFtp || link.Scheme == Uri.UriSchemeMailto))
        Process.Start(e.LinkText);
    }
  }
}

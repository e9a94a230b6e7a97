using System;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace BelraTro.ReallySimpleIM
{
  static class Program
  {
    /// <summary>
    /// The Global\ prefix makes the event visible across all sessions, so only one instance runs
    /// per machine, not per session.
    /// </summary>
    static readonly string InstanceWaitHandleName = @"Global\BelraTro.ReallySimpleIM.InstanceWaitHandle";

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
      Control.CheckForIllegalCrossThreadCalls = true;

      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      RunSingleInstanceOf(new MethodInvoker(() => { using (chatForm f = new chatForm()) Application.Run(f); }));
    }

    static void RunSingleInstanceOf(MethodInvoker m)
    {
      EventWaitHandleSecurity security = new EventWaitHandleSecurity();
      try
      {
        // The current user gets Modify, which is enough to Set the event from a later launch.
        security.AddAccessRule(new EventWaitHandleAccessRule(WindowsIdentity.GetCurrent().User, EventWaitHandleRights.Modify, AccessControlType.Allow));
        // Everyone else may only read the security descriptor, so another user's launch can still
        // name the owner in the read-only fallback below.
        security.AddAccessRule(new EventWaitHandleAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), EventWaitHandleRights.ReadPermissions, AccessControlType.Allow));
      }
      catch (NotImplementedException) { security = null; } // not on Mono

      bool firstInstance;
      try
      {
        // firstInstance is true only when this call created the event. AutoReset means each Set
        // wakes the registered wait exactly once.
        using (EventWaitHandle instanceEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, InstanceWaitHandleName, out firstInstance, security))
          if (firstInstance)
          {
            // With executeOnlyOnce false, every later launch triggers OtherInstanceSignaled. The
            // handle stays open while m() runs inside the using block.
            ThreadPool.RegisterWaitForSingleObject(instanceEventWaitHandle, new WaitOrTimerCallback(OtherInstanceSignaled), instanceEventWaitHandle, Timeout.Infinite, false);
            m();
          }
          else
            SignalOtherInstance(instanceEventWaitHandle);

        return;
      }
      catch (UnauthorizedAccessException)
      {
        // Likely this happens because the instance wait handle was not created by the current user.  However, it could still be used to manipulate the process.
        try
        {
          // Modify is the least right that still allows Set.
          using (EventWaitHandle instanceEventWaitHandle = EventWaitHandle.OpenExisting(InstanceWaitHandleName, EventWaitHandleRights.Modify))
            SignalOtherInstance(instanceEventWaitHandle);
          return;
        }
        catch (UnauthorizedAccessException)
        {
          // Likely this happens because the other process is running as a protected process.  So we'll have to read its security descriptor instead.
          try
          {
            using (EventWaitHandle instanceEventWaitHandle = EventWaitHandle.OpenExisting(InstanceWaitHandleName, EventWaitHandleRights.ReadPermissions))
            {
              string creator = null;
              // Only explicit rules are read, translated to account names. The loop keeps the last
              // rule's identity, and creator stays null when there are none.
              AuthorizationRuleCollection rules = instanceEventWaitHandle.GetAccessControl().GetAccessRules(true, false, typeof(NTAccount));
              for (int i = 0; i < rules.Count; i++)
                creator = "\"" + rules[i].IdentityReference.Value + "\"";

              MessageBox.Show(
                string.Format("{0} currently has (Really) Simple IM running.\n\nPlease ask them to close it before attempting to try again.", creator ?? "An unknown user"),
                Application.ProductName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning
              );
              return;
            }
          }
          catch (UnauthorizedAccessException) { }
        }
      }

      MessageBox.Show(
        "(Really) Simple IM  may be already running, but is for some reason inacessable.",
        Application.ProductName,
        MessageBoxButtons.OK,
        MessageBoxIcon.Warning
      );
    }

    static void SignalOtherInstance(EventWaitHandle instanceEventWaitHandle)
    {
      // The Shell API requires the process that receives the activation request must be the same process that requested the activation.  As a result, we need to call this method
      // prior to signalling the instance to activate.
      try { SafeNativeMethods.AllowSetWindowForeground(); }
      catch (DllNotFoundException) { } // not on NT/2000/XP/2003+
      catch (EntryPointNotFoundException) { } // not on 98/ME

      // This must come after AllowSetWindowForeground; see the note above.
      instanceEventWaitHandle.Set();
    }

    /// <summary>
    /// This runs on a thread-pool thread. timedOut is never true because the wait is infinite. If
    /// the form is already gone, a fresh process is started instead.
    /// </summary>
    static void OtherInstanceSignaled(object state, bool timedOut)
    {
      if (Application.OpenForms.Count < 1)
        Process.Start(Application.ExecutablePath);
      else
      {
        // This assumes the first open form is the chatForm.
        chatForm form = (chatForm)Application.OpenForms[0];
        form.InvokeIfRequired(() =>
        {
          if (form.Disposing)
            Process.Start(Application.ExecutablePath);
          else
          {
            try
            {
              SafeNativeMethods.ShowWindow(form.Handle);
              SafeNativeMethods.SetForegroundWindow(form.Handle);
            }
            catch (DllNotFoundException) { } // not on NT/2000/XP/2003+
            catch (EntryPointNotFoundException) { } // not on 98/ME
          }
        });
      }
    }
  }
}

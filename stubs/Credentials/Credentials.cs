// Stand-in for the Windows credential store (Kerr.CredentialSet/Credential) and its prompt (CredentialsDialog), kept in ~/.credentials-store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security;
using System.Windows.Forms;

namespace Kerr
{
    public class Credential
    {
        public string TargetName { get; internal set; }
        public string UserName { get; internal set; }
        public SecureString Password { get; internal set; }
        public DateTime LastWriteTime { get; internal set; }
    }

    // The store: one entry per line, fields escaped and tab separated: target, user, password, last write (UTC ticks).
    public class CredentialSet : IEnumerable, IDisposable
    {
        static string StorePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".credentials-store");
        readonly List<Credential> list = new List<Credential>();

        public CredentialSet()
        {
            foreach (string[] f in Read())
            {
                var pw = new SecureString();
                foreach (char c in f[2]) pw.AppendChar(c);
                list.Add(new Credential { TargetName = f[0], UserName = f[1], Password = pw, LastWriteTime = new DateTime(long.Parse(f[3]), DateTimeKind.Utc).ToLocalTime() });
            }
        }

        static List<string[]> Read()
        {
            var rows = new List<string[]>();
            if (!File.Exists(StorePath)) return rows;
            foreach (string line in File.ReadAllLines(StorePath))
            {
                string[] f = line.Split('\t');
                if (f.Length != 4) continue;
                for (int i = 0; i < 4; i++) f[i] = Uri.UnescapeDataString(f[i]);
                rows.Add(f);
            }
            return rows;
        }

        // Writes or replaces the entry of this target, as the credential store keeps one per target.
        internal static void Save(string target, string user, string password)
        {
            var lines = new List<string>();
            foreach (string[] f in Read())
                if (f[0] != target) lines.Add(string.Join("\t", Array.ConvertAll(f, Uri.EscapeDataString)));
            lines.Add(string.Join("\t", Array.ConvertAll(new[] { target, user, password, DateTime.UtcNow.Ticks.ToString() }, Uri.EscapeDataString)));
            File.WriteAllLines(StorePath, lines);
        }

        public IEnumerator GetEnumerator() => list.GetEnumerator();
        public void Dispose() { foreach (var c in list) c.Password.Dispose(); list.Clear(); }
    }
}

// The credentials prompt: a modal form with text boxes "name" and "password", check box "save" and buttons "ok" and "cancel".
public class CredentialsDialog
{
    readonly string target, caption, message;
    public bool Persist { get; set; }
    public bool SaveChecked { get; set; }
    public bool AlwaysDisplay { get; set; }
    public string Name { get; private set; }
    public string Password { get; private set; }

    public CredentialsDialog(string target, string caption, string message)
    {
        this.target = target; this.caption = caption; this.message = message;
    }

    public DialogResult Show(string name, string password, bool saveChecked)
    {
        Name = name ?? ""; Password = password ?? ""; SaveChecked = saveChecked;
        // Without AlwaysDisplay, a complete stored login is accepted without prompting.
        if (!AlwaysDisplay && Name != "" && Password != "") return DialogResult.OK;
        // Mono's X11 driver keeps one caret for the whole process, and a form on a second interface thread
        // frees it under the first one's drawing: the prompt opens on the thread of the windows already open.
        Form open;
        lock (Application.OpenForms) open = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
        if (open != null && open.InvokeRequired)
            return (DialogResult)open.Invoke((Func<DialogResult>)(() => Show(name, password, saveChecked)));
        // The system prompt leaves the caller's synchronization context alone; a form installs its own, which
        // nothing pumps once the form is closed, so the caller's is put back afterwards.
        var context = System.Threading.SynchronizationContext.Current;
        DialogResult r;
        using (var form = new Form { Text = caption, Name = "CredentialsDialog", FormBorderStyle = FormBorderStyle.FixedDialog, ClientSize = new Size(300, 150), StartPosition = FormStartPosition.CenterScreen, MinimizeBox = false, MaximizeBox = false })
        {
            var nameBox = new TextBox { Name = "name", Text = Name, Bounds = new Rectangle(90, 35, 200, 20) };
            var pwBox = new TextBox { Name = "password", Text = Password, UseSystemPasswordChar = true, Bounds = new Rectangle(90, 60, 200, 20) };
            var save = new CheckBox { Name = "save", Text = "Save", Checked = saveChecked, Visible = Persist, Bounds = new Rectangle(90, 85, 200, 20) };
            var ok = new Button { Name = "ok", Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(130, 115, 75, 25) };
            var cancel = new Button { Name = "cancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 115, 75, 25) };
            form.Controls.AddRange(new Control[] {
                new Label { Text = message, Bounds = new Rectangle(10, 10, 280, 20) },
                new Label { Text = "User", Bounds = new Rectangle(10, 38, 75, 20) },
                new Label { Text = "Password", Bounds = new Rectangle(10, 63, 75, 20) },
                nameBox, pwBox, save, ok, cancel });
            form.AcceptButton = ok; form.CancelButton = cancel;
            r = form.ShowDialog();
            if (r == DialogResult.OK) { Name = nameBox.Text; Password = pwBox.Text; SaveChecked = save.Checked; }
        }
        System.Threading.SynchronizationContext.SetSynchronizationContext(context);
        return r;
    }

    // Stores the login shown last when the caller confirms it works and saving was chosen.
    public void Confirm(bool confirmed)
    {
        if (confirmed && SaveChecked) Kerr.CredentialSet.Save(target, Name, Password);
    }
}

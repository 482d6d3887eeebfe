/*
 * Handles the network and language settings on the main form. The MAC and PnP ID boxes filter
 * their input, and after each edit Check_Net_For_ADD decides whether b_NET_ADD is enabled. Adapter
 * and protocol sections are removed from winsif. The repeated admin password is checked against
 * the first. A language change loads the file into language, relabels the form, saves the choice
 * to config.cfg and rebuilds the credits link label.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static Creator.Module;
using System.Collections;


namespace Creator
{
    public partial class Form1 : Form
    {
        private void tB_Net_adapter_MAC_TextChanged(object sender, EventArgs e)
        {
            // Setting Text moves the caret, so its position is saved before CheckFor filters
            // against the hex digit set and restored afterwards.
            int x = tB_Net_adapter_MAC.SelectionStart;
            tB_Net_adapter_MAC.Text = CheckFor(tB_Net_adapter_MAC.Text, "1234567890ABCDEFabcdef");
            if (x >= 0)
                tB_Net_adapter_MAC.SelectionStart = x;
            Check_Net_For_ADD();
        }

        private void tB_Net_adapter_PnP_ID_TextChanged(object sender, EventArgs e)
        {
            // The caret is saved and restored around the filtering, as for the MAC box.
            var x = tB_Net_adapter_PnP_ID.SelectionStart;
            tB_Net_adapter_PnP_ID.Text = CheckFor(tB_Net_adapter_PnP_ID.Text, "1234567890_\\&*QWERTZUIOPASDFGHJKLYXCVBNMqwertzuiopasdfghjklyxcvbnm");
            if (x >= 0)
                tB_Net_adapter_PnP_ID.SelectionStart = x;
            Check_Net_For_ADD();
        }

        private void Check_Net_For_ADD()
        {
            // The button is enabled when an adapter choice is valid together with DHCP, or when
            // both IP and subnet mask are filled. A valid choice is rB_Net_adapter_x, or MAC or
            // PnP ID with non-empty text. For example, a filled IP and mask with no adapter choice
            // still enables it.
            if (!((
                rB_Net_adapter_x.Checked
                || (rB_Net_adapter_MAC.Checked && tB_Net_adapter_MAC.Text.Length != 0)
                || (rB_Net_adapter_PnP_ID.Checked && tB_Net_adapter_PnP_ID.Text.Length != 0)
                ) && rB_NET_DHCP.Checked)
                && !(tB_NET_IP.Text.Length != 0 && tB_NET_SUBNETZMASK.Text.Length != 0))
            {
                b_NET_ADD.Enabled = false;
            }
            else
            {
                b_NET_ADD.Enabled = true;
            }
        }

        private void RemoveAdaptersFromWinntSif()
        {
            string Liste = null;
            IEnumerator LID = null;
            char[] splitter = null;
            splitter = ";".ToCharArray();
            // The [NetAdapters] list is split on ';'. Each entry is looked up as a key in that
            // section, and its value, wrapped in brackets, names the section that is deleted.
            Liste = winsif.Get("[NetAdapters]");
            LID = (Liste.Split(splitter)).GetEnumerator();

            while (LID.MoveNext())
            {
                Liste = LID.Current.ToString();
                Liste = winsif.Get("[NetAdapters]", Liste);

                Liste = string.Format("[{0}]", Liste);
                winsif.Delete(Liste);
            }
            // The index section is deleted last, after all its entries have been read.
            winsif.Delete("[NetAdapters]");
        }

        private void RemoveProtocolsFromWinntSif()
        {
            string Liste = null;
            string AdapterSections = null;
            IEnumerator ASID = null;
            IEnumerator LID = null;
            char[] splitter = null;
            char[] splitter2 = null;
            splitter = ";".ToCharArray();
            splitter2 = ",".ToCharArray();
            Liste = winsif.Get("[NetProtocols]");
            LID = (Liste.Split(splitter)).GetEnumerator();
            while (LID.MoveNext())
            {
                Liste = LID.Current.ToString();
                // Empty entries, such as those produced by a trailing ';', are skipped.
                if (Liste.Length == 0)
                    continue;
                Liste = winsif.Get("[NetProtocols]", Liste);
                Liste = string.Format("[{0}]", Liste);
                // A protocol section lists its per-adapter sections in AdapterSections, separated
                // by commas. These are deleted before the protocol section itself.
                AdapterSections = winsif.Get(Liste, "AdapterSections");
                ASID = AdapterSections.Split(splitter2).GetEnumerator();
                while (ASID.MoveNext())
                {
                    AdapterSections = ASID.Current.ToString();
                    if (AdapterSections.Length == 0)
                        continue;
                    AdapterSections = string.Format("[{0}]", AdapterSections);
                    winsif.Delete(AdapterSections);
                }
                winsif.Delete(Liste);
            }
            // The index section goes last, once every protocol it names has been removed.
            winsif.Delete("[NetProtocols]");
        }

        private void tB_admin_pass_2_Leave(object sender, EventArgs e)
        {
            // The comparison is case-sensitive because ignoreCase is false. A mismatch only shows
            // the localized login_error message.
            if (string.Compare(tB_admin_pass.Text, tB_admin_pass_2.Text, false) != 0)
            {
                MessageBox.Show(GetLocalisedString(language, "login_error"));
            }
        }

        private void cB_sprache_SelectedIndexChanged(object sender, EventArgs e)
        {
            string[] credits;
            string Lang = null;
            int x;
            string t = null;
            int links;
            IEnumerator creditse = null;
            char[] splitter = null;
            char[] splitter2 = null;

            Lang = cB_sprache.Items[cB_sprache.SelectedIndex].ToString();

            splitter = ";".ToCharArray();
            splitter2 = "|".ToCharArray();

            // The selected item is a file name under the lang folder. It is loaded into language,
            // and then SetLabel relabels the form's controls with it.
            language.read_file(System.IO.Path.Combine("lang", Lang), true);
            SetLabel(this, language);

            // The choice is written to config.cfg straight away, overwriting any earlier langFile
            // value.
            config.Add("[main]", "langFile", Lang, true);
            config.write_file("config.cfg");

            l_langFile.Text = Lang;
            l_lang_version.Text = language.Get("[Info]", "version");
            t = gB_about_lang.Text;
            // The {lang} placeholder in the group box title is replaced by the file name.
            t = t.Replace("{lang}", Lang);
            gB_about_lang.Text = "";
            gB_about_lang.Text = t;
            lL_lang_credits.Links.Clear();
            lL_lang_credits.Text = "";
            // Credits are ';'-separated entries of the form name or name|target. Each is split
            // into at most two parts, so a target may itself contain '|'.
            creditse = (language.Get("[Info]", "credits").Split(splitter)).GetEnumerator();
            while (creditse.MoveNext())
            {
                credits = creditse.Current.ToString().Split(splitter2, 2);
                credits[0] = credits[0].Trim();
                x = -1;
                if (lL_lang_credits.Text.Length != 0)
                    lL_lang_credits.Text += ", ";
                lL_lang_credits.Text += credits[0];
                if (credits.Length == 2)
                {
                    credits[1] = credits[1].Trim();
                    x = lL_lang_credits.Text.LastIndexOf(credits[0]);
                    links = credits[0].Length;
                    if (x != -1 && links != 0)
                    {
                        // An '@' after the first character marks an e-mail address, which gets a
                        // mailto: prefix. Otherwise the target is used as given.
                        if (credits[1].IndexOf("@") > 0)
                            lL_lang_credits.Links.Add(x, links, "mailto:" + credits[1]);
                        else
                            lL_lang_credits.Links.Add(x, links, credits[1]);
                    }
                }
            }
            
        }
    }
}

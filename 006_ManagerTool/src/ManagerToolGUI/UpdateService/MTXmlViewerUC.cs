/*
 * Turns a description XML document into plain text in a read-only multiline text box. showHtml
 * looks for template elements under the fixed root and picks the first whose lang attribute
 * matches strLanguage, else one matching ENU, else the first template. It then joins the trimmed
 * text of that template's paragraph nodes, one per line. A document with no templates shows its
 * whole trimmed text instead. Callers set xdocData and strLanguage and then call showHtml, because
 * setting the properties alone does not refresh the view.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace ManagerTool.ManagerToolGUI.UpdateService
{
    /// <summary>
    /// モジュール説明（RSS形式のXML）の表示
    /// </summary>
    /// <remarks>
    /// 説明XML: /minoza-rss-top/rss-template[@lang] ごとに channel/item/title/p の段落を持つ。
    /// 表示言語のテンプレートがなければ ENU、それもなければ最初のテンプレートを表示する。
    /// </remarks>
    public class MTXmlViewerUC : UserControl
    {
        private const string cXPATH_RSS_TEMPLATE = "/minoza-rss-top/rss-template";
        private const string cXPATH_RSS_DESCRIPTION = "channel/item/title/p";
        private const string cNODE_ATTRIBUTE_LANG = "lang";

        private readonly TextBox txtView = new TextBox { Name = "txtView" };

        /// <summary>表示するXML</summary>
        public XmlDocument xdocData { get; set; }

        /// <summary>表示言語</summary>
        public string strLanguage { get; set; }

        public MTXmlViewerUC()
        {
            txtView.Multiline = true;
            txtView.ReadOnly = true;
            txtView.ScrollBars = ScrollBars.Vertical;
            txtView.BackColor = SystemColors.Window;
            txtView.Dock = DockStyle.Fill;
            Controls.Add(txtView);
        }

        /// <summary>表示中のテキスト</summary>
        public string strText
        {
            get { return txtView.Text; }
        }

        /// <summary>
        /// xdocData の説明を strLanguage で表示する
        /// </summary>
        public void showHtml()
        {
            // A null document, or one without a root element, clears the view.
            if (xdocData == null || xdocData.DocumentElement == null)
            {
                txtView.Text = string.Empty;
                return;
            }
            XmlNodeList templates = xdocData.SelectNodes(cXPATH_RSS_TEMPLATE);
            XmlNode template = null;
            // The loop order sets the priority: strLanguage is tried before ENU, and the template
            // == null test keeps the first match. A null strLanguage matches no attribute.
            foreach (string lang in new string[] { strLanguage, "ENU" })
            {
                foreach (XmlNode node in templates)
                {
                    XmlAttribute attr = node.Attributes[cNODE_ATTRIBUTE_LANG];
                    // The comparison ignores case, so for example "enu" matches ENU.
                    if (template == null && attr != null && string.Equals(attr.Value, lang, StringComparison.OrdinalIgnoreCase))
                    {
                        template = node;
                    }
                }
            }
            // Used when neither language matches but templates exist.
            if (template == null && templates.Count > 0)
            {
                template = templates[0];
            }
            if (template == null)
            {
                // RSS形式でない説明はその文書のテキストを表示
                txtView.Text = xdocData.DocumentElement.InnerText.Trim();
                return;
            }
            StringBuilder sb = new StringBuilder();
            foreach (XmlNode p in template.SelectNodes(cXPATH_RSS_DESCRIPTION))
            {
                // The separator goes only between pieces, so there is no leading newline. For
                // example, paragraphs "A", "", "B" give "A", a blank line, then "B", while "", "B"
                // gives just "B".
                if (sb.Length > 0)
                {
                    sb.Append(Environment.NewLine);
                }
                sb.Append(p.InnerText.Trim());
            }
            // A template with no paragraph nodes leaves the view empty.
            txtView.Text = sb.ToString();
        }
    }
}

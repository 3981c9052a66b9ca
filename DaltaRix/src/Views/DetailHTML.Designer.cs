namespace DaltaRix.Views
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Xsl;

    /// <summary>
    /// Signature: Not in System, Class
    /// 
    /// Generates HTML from xml, xsl
    /// 
    /// Routines:
    /// DetailHTML(string caption, string xml, string xsl, Constants.GenerateHTMLType type)
    /// GenerateHTML(string data, string stylesheet, Constants.GenerateHTMLType type)
    /// public static void Execute(string caption, string xml, string xsl, Constants.GenerateHTMLType type)
    /// </summary>
    public class DetailHTML : Form
    {
        private string _tmpPath;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser web;

        public DetailHTML(string caption,string xml, string xsl, 
            Constants.GenerateHTMLType type = Constants.GenerateHTMLType.String)
        {
            this.InitializeComponent();
            this.Text = caption;
            this.GenerateHTML(xml, xsl, type);
            ShowDialog();

            //Clean up
            try
            {
                File.Delete(_tmpPath);
            }
            catch { }
            
        }

        private void GenerateHTML(string data, string stylesheet, DaltaRix.Constants.GenerateHTMLType type)
        {

            XmlReader xslt = XmlReader.Create(Helpers.StringToStream(Helpers.GetEmbeddedFileContent(stylesheet)));
            XslCompiledTransform xslTrans = new XslCompiledTransform();
            xslTrans.Load(xslt);

            System.Text.StringBuilder htmlOutput = new StringBuilder();
            TextWriter textWriter = new StringWriter(htmlOutput);


            XmlReader input = XmlReader.Create(Helpers.StringToStream(data));
            // Doesn't do anything it's just needed for the function.
            XsltArgumentList xslArg = new XsltArgumentList();

            xslTrans.Transform(input, xslArg, textWriter);

            if (type == Constants.GenerateHTMLType.File)
            {
                _tmpPath = System.IO.Path.GetTempPath();
                string tempFilename = System.IO.Path.ChangeExtension(System.IO.Path.GetRandomFileName(), ".html");
                _tmpPath = System.IO.Path.Combine(_tmpPath, tempFilename);

                File.WriteAllText(_tmpPath, htmlOutput.ToString());
                web.Navigate(_tmpPath);
            }
            else
                web.DocumentText = htmlOutput.ToString();
        }

        public static void Execute(string caption, string xml, string xsl,
            DaltaRix.Constants.GenerateHTMLType type = Constants.GenerateHTMLType.String)
        {
            new DetailHTML(caption, xml, xsl,type).Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.web = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // web
            // 
            this.web.Dock = System.Windows.Forms.DockStyle.Fill;
            this.web.Location = new System.Drawing.Point(0, 0);
            this.web.MinimumSize = new System.Drawing.Size(20, 20);
            this.web.Name = "web";
            this.web.Size = new System.Drawing.Size(615, 378);
            this.web.TabIndex = 0;
            // 
            // DetailHTML
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(615, 378);
            this.Controls.Add(this.web);
            this.Name = "DetailHTML";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DetailHTML";
            this.ResumeLayout(false);

        }

    }
}

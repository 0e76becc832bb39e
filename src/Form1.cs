/*
 * Sets up the main designer window: the constructor forces US English culture on the current
 * thread, builds the controls, ensures a Rags folder exists under the user's application data, and
 * loads the saved object library from it into the shared static ObjectLibrary. A missing file
 * leaves that list untouched and an unreadable one sets it to null, so code using ObjectLibrary
 * must handle both.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;

namespace RagsDesigner
{
	public partial class Form1 : Form
	{
        private string sOldIV = string.Empty;
        private string sLicensePieces = string.Empty;

        private string OpenedFile = "";

        private int iArrayDragIndex;
        private bool bResetWindowPositions;

        public Form1()
        {
            // Culture errors are ignored so the form still opens; en-US keeps number and date
            // formatting the same on every machine.
            try
            {
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
            }
            catch { }
            this.InitializeComponent();
            string strObjectLibraryPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Rags");
            // Creating the folder up front means the library file always has a place to be written
            // later.
            if (!System.IO.Directory.Exists(strObjectLibraryPath))
            {
                System.IO.Directory.CreateDirectory(strObjectLibraryPath);
            }
            string strObjectLibraryFile = System.IO.Path.Combine(strObjectLibraryPath, "ObjectLibrary.bin");
              System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
              if (System.IO.File.Exists(strObjectLibraryFile))
              {
                  System.IO.StreamReader streamReader1 = null;
                  try
                  {
                      streamReader1 = new System.IO.StreamReader(strObjectLibraryFile);
                      streamReader1.BaseStream.Seek(0L, System.IO.SeekOrigin.Begin);
                      // Any deserialization failure, including stored data that isn't an
                      // ArrayList, is swallowed here so the constructor never throws.
                      try
                      {
                          RagsDesigner.Form1.ObjectLibrary = (ArrayList) b.Deserialize(streamReader1.BaseStream);
                      }
                      catch
                      {
                          RagsDesigner.Form1.ObjectLibrary = null;
                      }
                  }
                  finally
                  {
                      if (streamReader1 != null)
                      {
                          streamReader1.Close();
                          streamReader1.Dispose();
                      }
                  }
              }
              else
              {
                  return;
              }
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, not from the
            // finalizer.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
	}
}

using Autodesk.Consulting.C3D.Aquaplaning.Data;
using Autodesk.Consulting.C3D.Aquaplaning.XML;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Consulting.C3D.Aquaplaning.Utils;
using System.Drawing;
using Autodesk.AutoCAD.Geometry;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System.Collections.Generic;
using System;

namespace Autodesk.Consulting.C3D.Aquaplaning
{
  public partial class frmDrip : System.Windows.Forms.Form
  {
    /// <summary>
    /// These fields are static and are set again each time the form is constructed, from the
    /// document active at that moment.
    /// </summary>
    public static Document acDoc;
    public static Database acDBDoc;
    public static CivilDocument civDoc;
    public static Editor ed;
    public static ObjectIdCollection surfaceIds;
    public static TinSurface tinSurface;

    public static List<Point3d> ptListFeatureline;

    Waterdrop waterDrop;
    WaterdropCalc waterDropCalc;
    Aquaplane aquaplane;

    public frmDrip()
    {
      InitializeComponent();

      // Use the Editor
      // Returns the instance of Autodesk.AutoCAD.ApplicationServices.Application for this process.
      // The current AutoCAD session. A session is started when AutoCAD is launched and
      // continues until AutoCAD is shut down.
      // Returns the Document object representing the active document.
      acDoc = AcApp.DocumentManager.MdiActiveDocument;

      // Returns the editor object for the current document.
      // The Editor object is an encapsulation of the AutoCAD Command prompt,
      // dedicated to a given drawing (i.e., document). The Editor object also
      // provides methods for user interaction, such as selecting objects or
      // picking points in the current drawing area.
      acDBDoc = acDoc.Database;
      civDoc = CivilApplication.ActiveDocument;
      ed = acDoc.Editor;
    }

    private void frmDrip_Load(object sender, EventArgs e)
    {
      // Pass the edit and writing to the static class in the Process class
      Process.lblWarnings = lblWarnings;
      // Process receives references to the form's own controls, so anything Process writes appears
      // on this form.
      Process.txtTerminator = txtTerminator;
      Process.txtIntersect = txtIntersection;
      Process.lblAquaplaningResult = lblAquaplaningResult;
      Process.lblAquaplaningCalcs1 = lblAquaplaningCalcs1;
      Process.lblAquaplaningCalcs2 = lblAquaplaningCalcs2;
      Process.txtTextureDepth = txtTextureDepth;
      Process.cmbDesignSpeed = cmbDesignSpeed;
      Process.txtLimit = txtLimit;

      // Initalise 'display only' controls

      txtTerminator.Enabled = false;
      lblAquaplaningCalcs1.Text = "";
      lblAquaplaningCalcs2.Text = "";
      lblAquaplaningResult.Text = "";
      lblWarnings.Text = "";
      // The limit is shown for information only. It is always derived from the design speed and
      // the friction setting.
      txtLimit.Enabled = false;

      // Get the previously entered text box names from the XML document
      UpdateXMLFromFile(XMLUtils.xmlFileName);
      InitialiseComboBoxSurface(cmbSurface);
      // The design speeds must be bound before UpdateFormFromDrawingXML, which picks the saved
      // speed by index within DesignSpeedArray.
      InitialiseComboBoxFromArray(cmbDesignSpeed);
      UpdateFormFromDrawingXML();
      // Runs last so the limit matches the speed and friction just restored from the drawing's
      // saved inputs. For example, a saved 100 km/h gives 4.
      UpdateLimitFromDesignSpeedFriction(cmbDesignSpeed.SelectedItem.ToString(), chkFriction.Checked);
    }

    private void UpdateFormFromDrawingXML()
    {
      // Dumps the XML from the drawing to the form
      txtCoordX.Text = XMLUtils.dwg.XCoord;
      txtCoordY.Text = XMLUtils.dwg.YCoord;
      txtTerminator.Text = XMLUtils.dwg.Terminator;
      txtIntersection.Text = XMLUtils.dwg.Intersection;
      txtTextureDepth.Text = XMLUtils.dwg.TextureDepth;
      txtIntensity.Text = XMLUtils.dwg.Intensity;
      // If the saved speed is not in DesignSpeedArray, the selection stays at index 0 (30 km/h)
      // from InitialiseComboBoxFromArray.
      for (int i = 0; i < DesignSpeedArray.Length; i++)
      {
        if (DesignSpeedArray[i].ToString() == XMLUtils.dwg.DesignSpeed)
        {
          cmbDesignSpeed.SelectedIndex = i;
          break;
        }
      }
      if (XMLUtils.dwg.Friction == true)
      {
        chkFriction.Checked = true;
      }
      else
      {
        chkFriction.Checked = false;
      }
      txtLimit.Text = XMLUtils.dwg.Limit;
    }

    private void UpdateXMLFromFile(string xmlFileName)
    {
      // Initialise the database of drawing

      try
      {
        if (System.IO.File.Exists(XMLUtils.xmlFileName))
        {
          XmlSerializer deserializer = new XmlSerializer(typeof(List<DrawingXML>));
          using (System.IO.StreamReader reader = new System.IO.StreamReader(XMLUtils.xmlFileName))
            XMLUtils.dwgs = (List<DrawingXML>)deserializer.Deserialize(reader);

          // Updates the XML for the current drawing
          string matchProperty = "DrawingName";
          string matchAttribute = acDoc.Name;
          // Each drawing has its own entry, keyed on acDoc.Name, so inputs are recalled separately
          // for each drawing file.
          XMLUtils.dwg = XMLUtils.Select_XMLNode(ref XMLUtils.dwgs, matchProperty, matchAttribute);
          if (XMLUtils.dwg == null)
          {
            // If the drawing name is not found in the XML file
            // Then create a new instance of drawingXML
            XMLUtils.InitialiseObject();
          }
        }
        else
        {
          // With no file on disk, a default entry is created and written straight away, so a later
          // UpdateXMLFileContents has a file to update.
          XMLUtils.InitialiseObject();
          // No file found so create a new one
          XmlSerializer writer = new XmlSerializer(typeof(List<DrawingXML>));
          System.IO.StreamWriter file = new System.IO.StreamWriter(XMLUtils.xmlFileName);
          writer.Serialize(file, XMLUtils.dwgs);
          file.Close();
        }
      }
      catch (Exception ex)
      {
        // A read or write failure shows a message. Loading then goes on with this drawing's
        // entry, a new one with the defaults when XMLUtils.dwg holds no entry for it.
        MessageBox.Show("Cannot open XML File. " + ex.Message);
        if (XMLUtils.dwg?.DrawingName != acDoc.Name)
          XMLUtils.InitialiseObject();
      }
    }


    private void InitialiseComboBoxFromArray(ComboBox comboBox)
    {
      comboBox.Items.Clear();
      comboBox.DataSource = DesignSpeedArray;
      comboBox.SelectedIndex = 0;
    }

    public string XCoord { get; set; }
    public string YCoord { get; set; }
    public string Terminator { get; set; }
    public string Intersection { get; set; }
    public string TextureDepth { get; set; }
    public string Intensity { get; set; }
    public string DesignSpeed { get; set; }
    public bool Friction { get; set; }
    public string Limit { get; set; }


    private void btnDrip_Click(object sender, EventArgs e)
    {
      // Do a param check
      lblWarnings.Text = "";
      Validations check = new Validations(this);  // runs and returns pass / fail in check.Valid

      if (!check.Valid)
        return;

      // Form check
      if (waterDrop == null)
      {
        lblWarnings.Text = "No Waterdrop Object found. Please select.";
        return;
      }

      //collect the data from the form and save it to local properties
      XCoord = txtCoordX.Text;
      YCoord = txtCoordY.Text;
      Terminator = txtTerminator.Text;
      Intersection = txtIntersection.Text;
      TextureDepth = txtTextureDepth.Text;
      Intensity = txtIntensity.Text;
      DesignSpeed = cmbDesignSpeed.SelectedItem.ToString();
      Friction = chkFriction.Checked;
      Limit = txtLimit.Text;

      //Update the XMLobject with the last values input
      XMLUtils.dwg.XCoord = txtCoordX.Text;
      XMLUtils.dwg.YCoord = txtCoordY.Text;
      // Terminator is stored as an empty string, so a reloaded drawing shows no edge line until
      // one is picked again. ptListFeatureline is not saved at all.
      XMLUtils.dwg.Terminator = "";
      XMLUtils.dwg.Intersection = txtIntersection.Text;
      XMLUtils.dwg.TextureDepth = txtTextureDepth.Text;
      XMLUtils.dwg.Intensity = txtIntensity.Text;
      XMLUtils.dwg.DesignSpeed = cmbDesignSpeed.SelectedItem.ToString();
      XMLUtils.dwg.Friction = chkFriction.Checked;
      XMLUtils.dwg.Limit = txtLimit.Text;

      //write the XMLObject back to the XML file, replacing the node for the current drawing
      XMLUtils.UpdateXMLFileContents(XMLUtils.dwg);

      Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
      // Earlier transients are cleared before new ones are drawn, so only one result shows at a
      // time.
      if (waterDrop != null)
        waterDrop.ClearTransientGraphics();

      // delete the aquaplane segments
      if (aquaplane != null)
        aquaplane.ClearTransientGraphics();

      // The document is locked because this handler works on the drawing from a form event rather
      // than from inside a command.
      using (DocumentLock docLocker = acDoc.LockDocument())
      {
        using (Transaction tr = acDBDoc.TransactionManager.StartTransaction())
        {

          // Initialise the X,Y
          double x = 0;
          double y = 0;
          // If either coordinate fails to parse, it stays 0.
          double.TryParse(txtCoordX.Text, out x);
          double.TryParse(txtCoordY.Text, out y);
          Point2d pXY = new Point2d(x, y);

          // The edge-line points come from btnTerminator_Click. They stay static, so they carry
          // over between runs of the form until another pick replaces them.
          if (ptListFeatureline == null)
          {
            lblWarnings.Text = "No Featureline selected.";
            return;
          }
          // ptListFeatureline is static and put in from th profuleFactory
          //make a polyline based on the Point3dList
          Polyline3d lnBarrier = PolylineUtils.Create3DPolylineFromPointList(ptListFeatureline);

          //make a pline from the waterdrop points
          Polyline3d lnDrip = PolylineUtils.Create3DPolylineFromPointList(waterDrop.Point3dListDrip);

          // Convert.ToInt32 throws unless the intersection text is a whole number.
          waterDropCalc = new WaterdropCalc(lnDrip, lnBarrier, System.Convert.ToInt32(txtIntersection.Text));
          if (!waterDropCalc.IsValid)
            return;

          aquaplane = new Aquaplane(acDBDoc, waterDropCalc, this);
          if (aquaplane != null)
            aquaplane.AddTransientGraphicsSegments();
          
          lblAquaplaningResult.Text = aquaplane.Result;
          lblAquaplaningCalcs1.Text = aquaplane.Calcs1;
          lblAquaplaningCalcs2.Text = aquaplane.Calcs2;

          // The pass or fail colour depends only on the depth of the last segment, compared with
          // Limit. Limit is the property set here or by UpdateLimitFromDesignSpeedFriction, not
          // the text box.
          int lastSegmentIndex = aquaplane.AquaplaneSegments.Count - 1;
          if (aquaplane.AquaplaneSegments[lastSegmentIndex].Depth > System.Convert.ToDouble(Limit))
          {
            lblAquaplaningResult.ForeColor = Color.IndianRed;
            lblAquaplaningCalcs1.ForeColor = Color.IndianRed;
            lblAquaplaningCalcs2.ForeColor = Color.IndianRed;
          }
          else
          {
            lblAquaplaningResult.ForeColor = Color.ForestGreen;
            lblAquaplaningCalcs1.ForeColor = Color.ForestGreen;
            lblAquaplaningCalcs2.ForeColor = Color.ForestGreen;
          }

          tr.Commit();
        }
      }
    }

    private void InitialiseComboBoxSurface(ComboBox comboBox)
    {
      surfaceIds = civDoc.GetSurfaceIds();
      using (Transaction tr = acDBDoc.TransactionManager.StartTransaction())
      {

        foreach (ObjectId surfaceId in surfaceIds)
        {
          Autodesk.Civil.DatabaseServices.Surface tmpSurface =
            tr.GetObject(surfaceId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Surface;
          // Only TIN surfaces are listed, so every name in the combo box can be matched back to a
          // TinSurface in GetCurrentSurfaceFromComboBox.
          if (tmpSurface is TinSurface)
          {
            // Was added as a TIN, so add it
            comboBox.Items.Add(tmpSurface.Name);
          }
        }
        tr.Commit();
      }
      try
      {
        if (comboBox.Items.Count > 0)
          // Set the first item as selected
          comboBox.SelectedIndex = 0;
      }
      catch (Exception) { throw; }
      // You need to run this check manually as the change value events 
      // aren't fired as part of initialization.
      GetCurrentSurfaceFromComboBox(cmbSurface, ref tinSurface);
    }

    private void GetCurrentSurfaceFromComboBox(ComboBox comboBox, ref TinSurface surface)
    {
      using (Transaction tr = acDBDoc.TransactionManager.StartTransaction())
      {

        foreach (ObjectId surfaceId in surfaceIds)
        {
          TinSurface tmpSurface =
            tr.GetObject(surfaceId, OpenMode.ForRead) as TinSurface;
          // Names are matched without regard to case. If two TIN surfaces differ only in case, the
          // first one found is used.
          if (tmpSurface != null && tmpSurface.Name.ToUpper() == comboBox.SelectedItem.ToString().ToUpper())
          {
            // Matching TIN surface found
            tinSurface = tmpSurface;
            break;
          }
        }
        tr.Commit();
      }
    }

    private void btnTerminator_Click(object sender, EventArgs e)
    {
      lblWarnings.Text = "";

      using (DocumentLock docLocker = acDoc.LockDocument())
      {
        Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
        // The form is disabled while the user picks in the drawing, and re-enabled on every path
        // out, including the early return when the list is empty.
        this.Enabled = false;

        // Makes static resFL
        if (SelectionUtils.SelectValidFeatureLine())
        {
          ptListFeatureline = null;
          ProfileUtils profile = new ProfileUtils();
          ptListFeatureline = profile.CreatePointListFactory(SelectionUtils.resFL);
          // An edge line that gives no points leaves ptListFeatureline empty and txtTerminator
          // unchanged.
          if (ptListFeatureline.Count == 0)
          {
            this.Enabled = true;
            return;
          }

          // The label names the corridor or the site that owns the feature line, followed by the
          // feature line name.
          if (profile.IsCorridor)
          {
            txtTerminator.Text = profile.CorridorName + "->" + profile.FeaturelineName;
          }
          else
          {
            txtTerminator.Text = profile.SiteName + "->" + profile.FeaturelineName;
          }
        }
        this.Enabled = true;
      }
    }

    private void btnPoint_Click(object sender, EventArgs e)
    {
      lblWarnings.Text = "";

      // delete the aquaplane segments
      if (aquaplane != null)
        aquaplane.ClearTransientGraphics();
      // Clearing the result means Report needs a new Drip! after a new start point has been
      // picked.
      aquaplane = null;

      try
      {
        using (DocumentLock docLocker = acDoc.LockDocument())
        {
          Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
          this.Enabled = false;

          PromptPointResult ppr;
          PromptPointOptions ppo = new PromptPointOptions("");
          // Points are picked repeatedly until Enter or Esc. AllowNone lets Enter end the loop,
          // because any status other than OK breaks out.
          while (true)
          {
            // P1 selection
            ppo.Message = "\nEnter the start point of the flowpath: ";
            ppo.AllowNone = true;
            ppr = acDoc.Editor.GetPoint(ppo);
            Point3d ptToLocate = ppr.Value;
            if (ppr.Status == PromptStatus.Cancel || ppr.Status != PromptStatus.OK)
              break;

            // The coordinates are shown to three decimal places, so the values saved later are
            // rounded to that precision.
            txtCoordX.Text = ptToLocate.X.ToString("0.000");
            txtCoordY.Text = ptToLocate.Y.ToString("0.000");
            ed.WriteMessage(": " + txtCoordX.Text + "," + txtCoordY.Text);

            // delete the old transients
            if (waterDrop != null)
              waterDrop.ClearTransientGraphics();

            // delete the aquaplane segments
            if (aquaplane != null)
              aquaplane.ClearTransientGraphics();

            // Check the surface is valid and make a waterdrop object and transients
            using (Transaction tr = acDBDoc.TransactionManager.StartTransaction())
            {
              Point2d ptXY = new Point2d(ppr.Value.X, ppr.Value.Y);
              // The waterdrop is rebuilt for every pick, using the surface selected at that
              // moment.
              waterDrop = new Waterdrop(acDBDoc, tr, tinSurface, ptXY);
              tr.Commit();
            }

            // A path that is not valid is marked with a red cross instead of a polyline, so the
            // user sees where the trace failed.
            if (waterDrop.IsValid)
              waterDrop.AddTransientGraphicsPolyline();
            else
              waterDrop.AddTransientGraphicsRedCross();
          }
        } // end using
      }
      catch (System.Exception)
      {
        // If picking fails, all transients are removed so no partial graphics stay behind. The
        // form is still re-enabled below.
        if (waterDrop != null)
          waterDrop.ClearTransientGraphics();
        if (aquaplane != null)
          aquaplane.ClearTransientGraphics();
      }
      this.Enabled = true;

    }

    /// <summary>
    /// Transients are not part of the drawing database, so they must be cleared here or they stay
    /// on screen after the form closes.
    /// </summary>
    private void frmDrip_FormClosing(object sender, FormClosingEventArgs e)
    {
      Commands.counter = 0;

      // Delete the transients
      if (waterDrop != null)
        waterDrop.ClearTransientGraphics();
      if (aquaplane != null)
        aquaplane.ClearTransientGraphics();
    }

    private void cmbDesignSpeed_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateLimitFromDesignSpeedFriction(cmbDesignSpeed.SelectedItem.ToString(), chkFriction.Checked);
    }

    private void chkFriction_CheckedChanged(object sender, EventArgs e)
    {
      UpdateLimitFromDesignSpeedFriction(cmbDesignSpeed.SelectedItem.ToString(), chkFriction.Checked);
    }

    private void UpdateLimitFromDesignSpeedFriction(string txt, bool friction)
    {
      // If not convertable then do nothing
      // Here we have a 4mm limit at 80km/hr or higher speed
      // Or if the checkbox is ticked to 'friction is high', otherwise 5mm
      if (int.TryParse(txt, out int designSpeed))
      {
        // The limit is 5 mm only when the speed is under 80 and friction demand is not high; every
        // other case gives 4 mm. For example, 70 unchecked gives 5, 70 checked gives 4, and 80 or
        // more gives 4 either way. Text that is not an integer leaves txtLimit and Limit as they
        // were.
        if (designSpeed < 80 && !friction == true)
        {
          txtLimit.Text = "5";
          Limit = "5";
          return;
        }
        txtLimit.Text = "4";
        Limit = "4";
      }
    }

    private void btnReport_Click(object sender, EventArgs e)
    {
      if (aquaplane == null)
      {
        lblWarnings.Text = "Aquaplaning not valid. Please calculate.";
        return;
      }

      // Generate the excel data
      if (aquaplane.IsValid)
      {
        ExcelUtils excel = new ExcelUtils(this, aquaplane, acDoc);
      }
    }

    private void cmbSurface_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Pass in combox so that no accidental calls are made if there are multiple comboboxes on form
      GetCurrentSurfaceFromComboBox(cmbSurface, ref tinSurface);
    }
  }
}

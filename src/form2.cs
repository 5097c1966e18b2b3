using System;



using System.Drawing;

using System.Windows.Forms;

using Microsoft.WindowsMobile.DirectX;

using Microsoft.WindowsMobile.DirectX.Direct3D;



namespace dxtest

{
    public class form2 : Form
    {
private Microsoft.WindowsMobile.DirectX.Direct3D.Device device;

bool deviceLost = false;

int frames = 0;

string frameratemsg = "";

int lastTickCount;

System.Drawing.Font frameRateWinFont;

Microsoft.WindowsMobile.DirectX.Direct3D.Font frameRateD3DFont;



Mesh fontMesh;

System.Drawing.Font meshWinFont;

SizeF meshBounds = new SizeF();



/// <summary>
/// Kept as a field because AttemptRecovery resets the device with the same parameters.
/// </summary>
PresentParameters pres = new PresentParameters();



public form2()
{
    InitializeComponent();



    this.Text = "Fonts";

    // Skips background erasing, which would otherwise flash between Direct3D frames.
    this.SetStyle(ControlStyles.Opaque, true);



    InitializeGraphics();



    this.Show();

    // Renders only while focused; after that, OnPaint and Invalidate drive frames inside
    // Application.Run.
    while (this.Focused)

    {

        Render();

        Application.DoEvents();

    }

}





/// <summary>
/// Invalidating raises OnPaint, which restarts the self-invalidating render chain.
/// </summary>
protected override void OnGotFocus(EventArgs e)

{

    base.OnGotFocus(e);

    // render again once the window has the focus back

    this.Invalidate();

}





protected override void OnPaint(PaintEventArgs e)

{

    // draw a frame, and keep rendering while the window has the focus

    Render();

    // Stops requesting repaints once focus is lost, so rendering pauses until OnGotFocus.
    if (this.Focused)

        this.Invalidate();

}





protected bool InitializeGraphics()

{

    // Set up attributes

    pres.Windowed = true;

    // A depth buffer is required because SetupDevice enables Z buffering and Render clears it.
    pres.AutoDepthStencilFormat = DepthFormat.D24S8;

    pres.EnableAutoDepthStencil = true;

    pres.SwapEffect = SwapEffect.Discard;



    // Instantiate Device

    device = new Device(0, Microsoft.WindowsMobile.DirectX.Direct3D.DeviceType.Default,

        this, Microsoft.WindowsMobile.DirectX.Direct3D.CreateFlags.None, pres);



    // Hook-up the device recovery events

    device.DeviceReset += new EventHandler(OnDeviceReset);

    // Loss is detected through the exception from Present, so this handler has nothing to do.
    device.DeviceLost += new EventHandler(OnDeviceLost);



    // Initialize fonts

    frameRateWinFont = new System.Drawing.Font(FontFamily.GenericSerif, 20, FontStyle.Regular);

    meshWinFont = new System.Drawing.Font(FontFamily.GenericSansSerif, 36, FontStyle.Regular);



    // Some miscellaneous set-up

    SetupDevice();



    // Done

    return true;

}





protected void CalculateFrameRate()

{

    frames++;



    int tickNow = System.Environment.TickCount;

    int deltaTicks = tickNow - lastTickCount;



    if (deltaTicks > 1000)

    {

        int fps = frames;

        frames = 0;

        frameratemsg = "Frames per second: " + fps.ToString();

        lastTickCount = tickNow;

    }

}





/// <summary>
/// Reset returns device state to defaults, so render states, transforms, lights, material, font and
/// mesh are all rebuilt.
/// </summary>
protected void OnDeviceReset(object sender, EventArgs e)

{

    // Recreate the device objects

    SetupDevice();

}





protected void OnDeviceLost(object sender, EventArgs e)

{

}





protected void SetupDevice()

{

    // Create font objects

    CreateObjects(device);



    // Setup cull mode

    device.RenderState.CullMode = Cull.CounterClockwise;



    // Enable Z buffering

    device.RenderState.ZBufferEnable = true;



    // Transforms

    device.Transform.View = Matrix.LookAtLH(new Vector3(0.0f, 0.5f, -10.0f), new Vector3(0.0f, 0.5f, 0.0f), new Vector3(0.0f, 1.0f, 0.0f));

    device.Transform.Projection = Matrix.PerspectiveFovLH((float)(Math.PI / 4), 1, 1, 100);



    // Setup the device for lighting        

    SetupLights();

    SetupMaterials();

}





protected void SetupLights()

{

    // Turn on lighting

    device.RenderState.Lighting = true;



    // Set the lighting values

    device.Lights[0].Diffuse = Color.White;

    // Only has a visible effect because SetupMaterials turns specular lighting on.
    device.Lights[0].Specular = Color.White;



    // Set the light type

    device.Lights[0].Type = LightType.Directional;



    // Set the light direction

    device.Lights[0].Direction = new Vector3(-1, -1, 3);



    // Update the light

    device.Lights[0].Update();



    // Turn on the light

    device.Lights[0].Enabled = true;



    // Set ambient lighting

    device.RenderState.Ambient = Color.FromArgb(64, 64, 64);

}





protected void SetupMaterials()

{

    // Declare and setup a material

    Material material = new Material();

    material.Diffuse = Color.Blue;

    material.Specular = Color.LightGray;

    material.SpecularSharpness = 25;



    // Use the material appear shiny

    device.Material = material;



    // Turn specular lighting on

    device.RenderState.SpecularEnable = true;

}





protected void CreateObjects(Device device)

{

    // Create fonts

    frameRateD3DFont = new Microsoft.WindowsMobile.DirectX.Direct3D.Font(device, frameRateWinFont);



    string msg = "Rotating Text";



    // Create the text mesh and measure it

    GlyphMetricsFloat[] glyphMetrics;

    // The glyphs are extruded 0.25 units deep; the glyph metrics are returned for measuring.
    fontMesh = Mesh.TextFromFont(device, meshWinFont, msg, 0.001f, 0.25f, out glyphMetrics);



    meshBounds = new SizeF();

    foreach (GlyphMetricsFloat metrics in glyphMetrics)

    {

        // Width sums each glyph's advance; height is the tallest glyph's black box.
        meshBounds.Width += metrics.CellIncX;

        meshBounds.Height = Math.Max(meshBounds.Height, metrics.BlackBoxY);

    }
}





/// <summary>
/// The translation moves the text's measured centre, and half its 0.25 depth, to the origin before
/// rotating, so it spins about its own centre.
/// </summary>
protected void SetupMatrices()

{

    float theta = System.Environment.TickCount / 1200.0f;

    // Pitch runs faster than yaw: one radian per 800 ms against one per 1200 ms.
    float phi = System.Environment.TickCount / 800.0f;



    // Center meshes at (0,0,0)

    Matrix center = Matrix.Translation(-meshBounds.Width / 2, -meshBounds.Height / 2, 0.125f);



    // Rotate meshes along x and y axis by theta and phi

    Matrix rotation = Matrix.RotationYawPitchRoll(theta, phi, 0.0f);



    // Build World matrix for mesh

    device.Transform.World = Matrix.Multiply(center, rotation);

}





/// <summary>
/// While the device stays lost, the frame is skipped and not counted.
/// </summary>
protected void Render()
{
    // Deal with a lost device
    if (deviceLost)

        AttemptRecovery();



    // Make sure that the device is not still lost
    if (deviceLost)

        return;





    CalculateFrameRate();



    // Clear the backbuffer and the zbuffer

    device.Clear(Microsoft.WindowsMobile.DirectX.Direct3D.ClearFlags.Target | Microsoft.WindowsMobile.DirectX.Direct3D.ClearFlags.ZBuffer, Color.Black, 1.0f, 0);



    // Begin the scene

    device.BeginScene();



    // Setup our TnL settings

    SetupMatrices();



    // Render the 2D frame rate and 3D messages

    RenderFrameRate();

    Render3DFont();



    // End the scene

    device.EndScene();



    // Update the screen

    try

    {

        // Present throws when the device is lost; the flag triggers recovery on the next Render.
        device.Present();

    }

    catch (DeviceLostException)

    {

        // Device is lost at this point

        deviceLost = true;

    }

}





protected void RenderFrameRate()

{

    frameRateD3DFont.DrawText(null, frameratemsg, ClientRectangle, Microsoft.WindowsMobile.DirectX.Direct3D.DrawTextFormat.WordBreak, Color.Maroon);

}





protected void Render3DFont()

{
    fontMesh.DrawSubset(0);
}





protected void AttemptRecovery()

{

    // Is the device ready to be reset?

    int result = 0;

    // DeviceLost means wait, and DeviceNotReset means Reset may be tried. Any other code leaves
    // the flag unchanged.
    device.CheckCooperativeLevel(out result);



    ResultCode resultcode = (ResultCode)result;



    if (resultcode == ResultCode.DeviceLost)

    {

        // The device is lost and cannot be reset yet

        return;

    }



    if (resultcode == ResultCode.DeviceNotReset)

    {

        // A failed reset keeps deviceLost set, so it is retried on the next frame.
        try

        {

            // The device can be reset

            device.Reset(pres);



            // The device is now ready to use

            deviceLost = false;

        }

        catch (DeviceLostException)

        {

            // The device wasn't ready to be reset

        }

    }

}
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // form2
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Name = "form2";
            this.ResumeLayout(false);
        }
    }

}

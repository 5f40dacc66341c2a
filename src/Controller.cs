/*
 * Per-player input that unifies gamepad, keyboard and on-screen controls. Get creates a Controller
 * on the given GameObject once and afterwards returns the same static instance. Create sizes the
 * state arrays for virtual, Apple-plugin or Unity Input use. Update reads the on-screen stick and
 * button from UIBase. LateUpdate polls the plugin on iPhone or Unity Input elsewhere, then turns
 * the stick into one-shot directional taps. The query methods pick between the plugin and the
 * local arrays.
 */
using UnityEngine;

public class Controller : MonoBehaviour
{
    /// <summary>
    /// Axis ids, passed to AppleControllerPlugin.GetAxis.
    /// </summary>
    public const int X_AXIS_LEFT = 0;
    public const int Y_AXIS_LEFT = 1;
    public const int X_AXIS_RIGHT = 2;
    public const int Y_AXIS_RIGHT = 3;
    public const int X_AXIS_DPAD = 4;
    public const int Y_AXIS_DPAD = 5;

    /// <summary>
    /// Button ids, used as indices into the buttons, buttonsUp and buttonsDown arrays.
    /// </summary>
    public const int BUTTON_A = 0;
    public const int BUTTON_B = 1;
    public const int BUTTON_X = 2;
    public const int BUTTON_Y = 3;
    public const int BUTTON_L1 = 4;
    public const int BUTTON_L2 = 5;
    public const int BUTTON_R1 = 6;
    public const int BUTTON_R2 = 7;

    /// <summary>
    /// Direction ids, used as indices into taps and axisReset.
    /// </summary>
    public const int UP = 0;
    public const int DOWN = 1;
    public const int LEFT = 2;
    public const int RIGHT = 3;


    /// <summary>
    /// Taken from the static counter in Create; OnDestroy decrements the counter.
    /// </summary>
    private int myIndex;
    private static int lastControllerIndex;

    private Vector2[] joystics;
    private bool[] buttons;
    private bool[] buttonsUp;
    private bool[] buttonsDown;

    private Vector2 deadZone;
    /// <summary>
    /// taps holds one pending tap per direction; LateUpdate sets it and GetTap consumes it.
    /// axisReset arms a direction only after the stick has been inside the dead zone on that axis.
    /// It starts false, so a stick already held at creation yields no tap.
    /// </summary>
    private bool[] taps;
    private bool[] axisReset;
    private bool virtualController;


    private static Controller playerController;


    /// <summary>
    /// Shared by all instances so UpdateControllers runs once per frame, while each controller
    /// still calls UpdateState for its own index.
    /// </summary>
    private static bool controllersUpdatedThisFrame;


    public static Controller player
    {
        get
        {
            return playerController;
        }
    }

    private void OnDestroy()
    {
        lastControllerIndex--;
    }

    public void Create(bool virtualController)
    {
        // Every call makes this the player controller and consumes a new index;
        // SetVirtualController saves and restores both around its call.
        playerController = this;
        myIndex = lastControllerIndex;
        Debug.Log("My index: " + myIndex);
        lastControllerIndex++;
        deadZone = new Vector2(0.1f, 0.1f);
        this.virtualController = virtualController;
        if (virtualController)
        {
            // Virtual mode has one stick and one button, and only slot 0 (BUTTON_A) is written.
            joystics = new Vector2[1];
            buttons = new bool[1];
        }
        else 
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Debug.Log("Setting up joysticks:" + AppleControllerPlugin.joysticCount);
                // LateUpdate writes joystics[0] to joystics[2] on iPhone, so this path needs
                // joysticCount of at least 3; the shown value is 3.
                joystics = new Vector2[AppleControllerPlugin.joysticCount];
                buttons = new bool[AppleControllerPlugin.buttonCount];
            }
            else
            {
                Debug.Log("Non-apple controller");
                // Eight buttons, matching the BUTTON_ constants 0 to 7.
                joystics = new Vector2[1];
                buttons = new bool[8];
            }
        }
        buttonsUp = new bool[buttons.Length];
        buttonsDown = new bool[buttons.Length];
        taps = new bool[4];
        axisReset = new bool[4];
    }

    public static Controller Get(GameObject gameObject, bool forceVirtualController = false)
    {
        if (playerController != null)
        {
            // Once a controller exists, both the gameObject argument and forceVirtualController
            // are ignored.
            return playerController;
        }

        bool useVirtual = false;
        // On mobile a physical controller is used only when the plugin reports one. Android is
        // then forced to virtual regardless, and the force flag overrides everything.
        if(Application.platform == RuntimePlatform.IPhonePlayer ||
           Application.platform == RuntimePlatform.WP8Player ||
           Application.platform == RuntimePlatform.Android ||
           Application.platform == RuntimePlatform.MetroPlayerARM)
        {
            if (AppleControllerPlugin.GetControllers() > 0)
            {
                useVirtual = false;
            }
            else
            {
                useVirtual = true;
            }
        }
        Debug.Log(Application.platform);
        if (Application.platform == RuntimePlatform.Android)
        {
            useVirtual = true;
        }

        if(forceVirtualController)
        {
            useVirtual = true;
        }

        Controller controller = gameObject.AddComponent<Controller>();
        controller.Create(useVirtual);
        return controller;
    }


    public void Update()
    {
        // All Update calls in a frame run before any LateUpdate, so clearing the flag here lets
        // the first controller's LateUpdate refresh the plugin exactly once.
        controllersUpdatedThisFrame = false;
        if (virtualController)
        {
            joystics[0] = UIBase.instance.GetJoystick();
            // The on-screen button fills both held and down. buttonsUp is never written in virtual
            // mode, so up queries stay false.
            buttonsDown[0] = UIBase.instance.GetActionButton();
            buttons[0] = buttonsDown[0];

        }
    }

    public void LateUpdate()
    {
        if (!virtualController)
        {
            // Buttons are not copied into the local arrays on this path; the button queries go to
            // the plugin directly.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (!controllersUpdatedThisFrame)
                {
                    AppleControllerPlugin.UpdateControllers();
                    controllersUpdatedThisFrame = true;
                }
                AppleControllerPlugin.UpdateState(myIndex);
                joystics[0] = new Vector2(AppleControllerPlugin.GetAxis(myIndex, X_AXIS_LEFT), AppleControllerPlugin.GetAxis(myIndex, Y_AXIS_LEFT));
                joystics[1] = new Vector2(AppleControllerPlugin.GetAxis(myIndex, X_AXIS_RIGHT), AppleControllerPlugin.GetAxis(myIndex, Y_AXIS_RIGHT));
                joystics[2] = new Vector2(AppleControllerPlugin.GetAxis(myIndex, X_AXIS_DPAD), AppleControllerPlugin.GetAxis(myIndex, Y_AXIS_DPAD));
            }
            else
            {
                // Only the left stick and buttons A, B, Y, L1 and R1 are mapped here; X, L2 and R2
                // stay false.
                joystics[0] = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

                buttons[BUTTON_A] = Input.GetButton("Fire1");
                buttonsUp[BUTTON_A] = Input.GetButtonUp("Fire1");
                buttonsDown[BUTTON_A] = Input.GetButtonDown("Fire1");

                buttons[BUTTON_B] = Input.GetButton("Fire2");
                buttonsUp[BUTTON_B] = Input.GetButtonUp("Fire2");
                buttonsDown[BUTTON_B] = Input.GetButtonDown("Fire2");

                buttons[BUTTON_Y] = Input.GetButton("Fire4");
                buttonsUp[BUTTON_Y] = Input.GetButtonUp("Fire4");
                buttonsDown[BUTTON_Y] = Input.GetButtonDown("Fire4");

                buttons[BUTTON_L1] = Input.GetButton("L1");
                buttonsUp[BUTTON_L1] = Input.GetButtonUp("L1");
                buttonsDown[BUTTON_L1] = Input.GetButtonDown("L1");

                buttons[BUTTON_R1] = Input.GetButton("R1");
                buttonsUp[BUTTON_R1] = Input.GetButtonUp("R1");
                buttonsDown[BUTTON_R1] = Input.GetButtonDown("R1");
            }
        }
        // Example: y is 0 in one frame, which arms UP and DOWN below. In the next frame y is 0.5,
        // which is above 0.1, so taps[UP] is set and UP is disarmed. Holding the stick gives no
        // repeat until y falls back under 0.1.
        Vector2 joystick = GetJoystick();

        //UP
        if (axisReset[UP] && !taps[UP] && joystick.y > deadZone.y)
        {
            taps[UP] = true;
            axisReset[UP] = false;
        }

        //DOWN
        if (axisReset[DOWN] && !taps[DOWN] && joystick.y < -deadZone.y)
        {
            taps[DOWN] = true;
            axisReset[DOWN] = false;
        }

        //LEFT
        if (axisReset[LEFT] && !taps[LEFT] && joystick.x < -deadZone.x)
        {
            taps[LEFT] = true;
            axisReset[LEFT] = false;
        }

        //RIGHT
        if (axisReset[RIGHT] && !taps[RIGHT] && joystick.x > deadZone.x)
        {
            taps[RIGHT] = true;
            axisReset[RIGHT] = false;
        }


        if (Mathf.Abs(joystick.y) < deadZone.y)
        {
            axisReset[UP] = true;
            axisReset[DOWN] = true;
        }

        if (Mathf.Abs(joystick.x) < deadZone.x)
        {
            axisReset[LEFT] = true;
            axisReset[RIGHT] = true;
        }
    }
    
    public bool GetTap(int direction)
    {
        // On desktop and editor, taps come from releasing the arrow or WASD keys, and the
        // stick-based taps are ignored.
        if (Application.platform != RuntimePlatform.IPhonePlayer && 
            Application.platform != RuntimePlatform.WP8Player &&
            Application.platform != RuntimePlatform.Android)
        {
            if (direction == UP)
            {
                return Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.W);
            }
            else if (direction == DOWN)
            {
                return Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.S);
            }
            else if (direction == LEFT)
            {
                return Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.A); ;
            }
            else if (direction == RIGHT)
            {
                return Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.D); ;
            }
            return false;
        }
        else if (taps[direction])
        {
            // Reading a tap consumes it, so a second call in the same frame returns false.
            taps[direction] = false;
            return true;
        }
        return false;
    }

    public bool GetAnyButtonDown()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer && !virtualController)
        {
            return AppleControllerPlugin.IsAnyButtonDown();
        }
        // In virtual mode this reflects the on-screen button, which Update copies into slot 0 each
        // frame.
        foreach(bool b in buttonsDown) {
            if(b)
            {
                return true;
            }
        }
        return false;
    }
    public bool GetAnyButtonUp()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer && !virtualController)
        {
            return AppleControllerPlugin.IsAnyButtonUp();
        }
        foreach (bool b in buttonsUp)
        {
            if (b)
            {
                return true;
            }
        }
        return false;
    }

    public void SetVirtualController(bool b)
    {
        // Create sizes the arrays for the new mode; the controller keeps its index and the player
        // keeps its controller.
        Controller player = playerController;
        // Create reallocates every array, so held buttons and pending taps are lost when switching
        // modes.
        int nextIndex = lastControllerIndex;
        lastControllerIndex = myIndex;
        Create(b);
        lastControllerIndex = nextIndex;
        playerController = player;
    }

    public bool GetAnyButton()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer && !virtualController)
        {
            return AppleControllerPlugin.IsAnyButton();
        }
        // Reads Unity's anyKey rather than the local arrays, so the virtual button stored in
        // buttons is not consulted.
        return Input.anyKey;
    }


    public bool GetButtonUp(int button)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer && !virtualController)
        {
            return AppleControllerPlugin.IsButtonUp(myIndex, button);
        }
        return buttonsUp[button];
    }

    public Vector2 GetJoystick()
    {
        // The first stick in index order whose squared length exceeds 0.05 (length about 0.224)
        // wins. A stick at (0.15, 0) has a squared length of 0.0225 and reads as zero, even though
        // it is outside the 0.1 dead zone. Slot 2 is normalized, so (1, 1) becomes about (0.707,
        // 0.707).
        for (int i = 0; i < joystics.Length; i++)
        {
            if (joystics[i].sqrMagnitude > 0.05f)
            {
                if (i == 2)
                {
                    return joystics[i].normalized;
                }
                else
                {
                    return joystics[i];
                }
            }
        }
        return Vector2.zero;
    }
}

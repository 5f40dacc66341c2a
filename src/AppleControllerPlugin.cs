/*
 * Static query interface for external game controllers, used by Controller on iPhone builds. It
 * offers a controller count, per-frame refresh calls, and button and axis lookups backed by shared
 * static arrays. Every lookup ignores controllerIndex, so all controllers read the same arrays.
 * The IsAny methods and IsButtonUp return false while their array is null. GetAxis and
 * IsButtonDown index their arrays directly.
 */
using UnityEngine;

public class AppleControllerPlugin : MonoBehaviour {
    /// <summary>
    /// Controller.Create uses these counts to size its joystick and button arrays on iPhone.
    /// </summary>
    public static int joysticCount = 3;
    public static int buttonCount = 8;

    private static float[] axes;
    private static bool[] buttons;
    private static bool[] buttonsUp;
    private static bool[] buttonsDown;

	public static int GetControllers()
	{
		return 0;
	}
    
    public static void UpdateControllers()
    {
    }

    public static float GetAxis(int controllerIndex, int axis)
    {
        // The axis argument takes Controller's X_AXIS and Y_AXIS constants, 0 to 5.
        return axes[axis];
    }

    public static bool IsAnyButtonDown()
    {
        if(buttonsDown == null)
        {
            return false;
        }
        foreach (bool b in buttonsDown)
        {
            if(b)
            {
                return true;
            }
        }
        return false;
    }


    public static bool IsAnyButtonUp()
    {
        if (buttonsUp == null)
        {
            return false;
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

    public static bool IsAnyButton()
    {
        if (buttons == null)
        {
            return false;
        }

        foreach (bool b in buttons)
        {
            if (b)
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsButtonDown(int controllerIndex, int index)
    {
        return buttonsDown[index];
    }

    public static bool IsButtonUp(int controllerIndex, int index)
    {
        if (buttonsUp == null)
        {
            return false;
        }
        return buttonsUp[index];
    }


    public static void UpdateState(int controllerIndex)
    {
    }
}

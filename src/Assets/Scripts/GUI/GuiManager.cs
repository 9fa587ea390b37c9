using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

using BrataRen.MergeDragons;


/// <summary>
/// GuiManager -> Handles GUI things related to both main menu and in level.
///					Examples include showing error messages.
/// </summary>

public class GuiManager : Singleton<GuiManager>
{
	public const string k_SortingLayer_UI = "Screen UI";
	public const string k_SortingLayer_Default = "Default";

	/// <summary>
	/// Each tick closes 1/25 of the remaining gap, so the label eases toward the target over
	/// several frames.
	/// </summary>
	private const int k_numUINumberSteps = 25;
	/// <summary>
	/// With 2 steps, each tick closes half the remaining gap.
	/// </summary>
	private const int k_numUINumberStepsForNegativeDeltas = 2;

	private static GameObject s_uiRoot;
	private static Camera m_uiCamera;

	public static Vector3 k_NGUI_UIRootScale = new Vector3(1f / 720f, 1f / 720f, 1);
	private static bool s_currentlyTickingBonusPoints = false;

	/// <summary>
	/// This always returns false, so no popup is ever queued or shown; the ErrorMessage overloads
	/// still record every error.
	/// </summary>
	private static bool IsErrorPopupEnabled()
	{
		return false;
	}

	public static bool Aspect16x9
	{
		get { return GameLoader.UseAspect16x9; }
	}

	public static bool Aspect4x3
	{
		get { return GameLoader.UseAspect4x3; }
	}

	public static float DPI
	{
		get { return Screen.dpi; }
	}

	public static GameObject UIRoot
	{
		get
		{
			if (s_uiRoot == null)
			{
				s_uiRoot = ((UIRoot)GameObject.FindObjectOfType(typeof(UIRoot))).gameObject;
				if (s_uiRoot == null)
				{
					Debug.LogError("An instance of UIRoot is needed in the scene, but there is none.");
				}
			}
			return s_uiRoot;
		}
	}

	public static Camera UICamera
	{
		get
		{
			if (m_uiCamera == null)
			{
				m_uiCamera = UIRoot.GetComponentInChildren<Camera>();
				if (m_uiCamera == null)
				{
					Debug.LogError("An instance of Camera under UIRoot is needed in the scene, but there is none.");
				}
			}
			return m_uiCamera;
		}
	}

	void OnGUI()
	{
		ShowAnyMessages();
	}

	void Update()
	{
		// Points are ticked only while in a level.
		if (Game.GameState == GameStateID.InLevel)
		{
			Update_InLevelUI();
		}
	}

	void Update_InLevelUI()
	{
		Update_Points();
	}

	void Update_Points()
	{
		bool changedPoints = false;
        if (Game.Instance.CurrentLevel != null && Singleton<InLevel_UIEventHandler>.Exists)
        {
			changedPoints = UpdateUINumberIncrementally(Singleton<InLevel_UIEventHandler>.Instance.ScoreLabel_PointsAmount, Game.Instance.CurrentLevel.Points, "Points");
        }

		// Clearing the flag here means SwapToBonusPointSoundAndVFX applies only until the label
		// catches up with the points.
		if(!changedPoints)
        {
			// Refresh these values if points aren't getting added
			s_currentlyTickingBonusPoints = false;
			return;
        }
		
        if (s_currentlyTickingBonusPoints)
        {
			// The bonus tick sound plays on every frame the label moves while the flag is set.
			Vector3 meterTickUpPosition = GetWorldPositionOfGUI(Singleton<InLevel_UIEventHandler>.Instance.ScorePointsFlyTarget.gameObject);
			Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_Points_MeterTickUp_Bonus, meterTickUpPosition, 1);
		}
	}

	public void SwapToBonusPointSoundAndVFX()
    {
		s_currentlyTickingBonusPoints = true;
    }

	// numberLabel's current text must be a parseable signed integer. eg. "1,234" will be read as 1234 and "1,234.12" will not be read successfully (ends at decimal point).
	// returns true if the value on the label was successfully updated, false otherwise.
	public bool UpdateUINumberIncrementally(UILabel numberLabel, int targetAmount, string nameOfLabelDebug, bool decreaseStepsForNegativeDeltas)
	{
		int numSteps = k_numUINumberSteps;

		if (decreaseStepsForNegativeDeltas)
		{
			// Parsing is repeated in the overload below; this copy only chooses the step count.
			int currentValue = 0;

			if (!int.TryParse(numberLabel.text, NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out currentValue))
			{
				ErrorMessage("Error trying to convert " + nameOfLabelDebug + " number label to an int: " + numberLabel.text);
				return false;
			}

			// Equal values also pick 2 steps, but the overload then returns false without changing
			// anything.
			if (targetAmount <= currentValue)
			{
				// If the new value is lower than the current value in the UI, then decrement it by small singular numbers (1-digit) until it reaches the target number.
				// Otherwise, usually increment by a jump of 1/25th of the remaining points, which is what happens in the rest of this function after these 'if' statements.
				numSteps = k_numUINumberStepsForNegativeDeltas;
			}
		}

		return UpdateUINumberIncrementally(numberLabel, targetAmount, nameOfLabelDebug, numSteps);
	}

	public bool UpdateUINumberIncrementally(UILabel numberLabel, int targetAmount, string nameOfLabelDebug)
	{
		return UpdateUINumberIncrementally(numberLabel, targetAmount, nameOfLabelDebug, k_numUINumberSteps);
	}
	
	public bool UpdateUINumberIncrementally(UILabel numberLabel, int targetAmount, string nameOfLabelDebug, int numberOfSteps)
	{
		string currentLabelText = numberLabel.text;
		int currentNumCoins = 0;

		if (!int.TryParse(currentLabelText, NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out currentNumCoins))
		{
			ErrorMessage("Error trying to convert " + nameOfLabelDebug + " number label to an int: " + currentLabelText);
			return false;
		}

		// False here tells Update_Points that ticking has finished.
		if (targetAmount == currentNumCoins)
		{
			return false;
		}

		int pointDifference = targetAmount - currentNumCoins;
		int sign = pointDifference >= 0 ? 1 : -1;
		pointDifference = Math.Abs(pointDifference);

		// Integer division, so small gaps fall to 0 and are raised to 1. For example, 1,000 to
		// 1,250 over 25 steps moves by 10 to "1,010", while a gap of 20 moves by 1.
		int pointIncrement = pointDifference / numberOfSteps;
		if (pointIncrement == 0)
		{
			pointIncrement = 1;
		}

		pointIncrement *= sign;

		currentNumCoins += pointIncrement;
		// "n0" with the invariant culture writes comma thousands separators, which the
		// AllowThousands parse above reads back.
		numberLabel.text = string.Format(CultureInfo.InvariantCulture, "{0:n0}", currentNumCoins);
		return true;
	}


	private static Queue< DevMessage > MessageQueue = new Queue< DevMessage >();
	private static bool s_errorsEnabled = true;

	private void ShowAnyMessages()
	{
		// Once "Disable Errors" is pressed, the static flag hides every later message for the rest
		// of the session.
		if (MessageQueue.Count == 0 || !s_errorsEnabled)
		{
			return;
		}

		// Set the GUI to scale up slightly.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(2.0f, 2.0f, 1.0f));

		// Because of the 2x matrix above, this area covers 200 to 1200 by 200 to 1000 screen
		// pixels.
		GUILayout.BeginArea(new Rect(100f, 100f, 500f, 400f));
		if (GUILayout.Button("Okay"))
		{
			MessageQueue.Dequeue();
		}

		// Peek runs after the Dequeue, so the next message shows right after "Okay", and nothing
		// shows once the queue is empty.
		if (MessageQueue.Count > 0)
		{
			GUILayout.TextArea(MessageQueue.Peek().Message);
		}

		if (GUILayout.Button("Disable Errors"))
		{
			s_errorsEnabled = false;
		}
		GUILayout.EndArea();
	}

	public static void Message(string message)
	{
		if (IsErrorPopupEnabled())
		{
			ErrorMessage(message, false);
		}
	}

	public static void ErrorMessage(string message)
	{
		Globals.RecordException("Error", message, null);

		if (IsErrorPopupEnabled())
		{
			ErrorMessage(message, true);
		}
	}

	public static void ErrorMessage(string message, bool showTrace)
	{
		Globals.RecordException("Error", message, null);

		if (IsErrorPopupEnabled())
		{
			DevMessage errorMessage = new DevMessage(message, showTrace);
			EnqueueMessage(errorMessage);
			Debug.LogError(errorMessage.Message);
		}
	}

	public static void ErrorMessage(System.Exception e)
	{
		Globals.RecordException(e);

		if (IsErrorPopupEnabled())
		{
			DevMessage errorMessage = new DevMessage(e);
			EnqueueMessage(errorMessage);
			Debug.LogError(errorMessage.Message);
		}
	}

	public static void ErrorMessage(System.Exception e, string message)
	{
		Globals.RecordException(e);

		if (IsErrorPopupEnabled())
		{
			Debug.LogException(e);
			Debug.LogError(message);

			DevMessage errorMessage = new DevMessage(e, message);
			EnqueueMessage(errorMessage);
		}
	}

	static void EnqueueMessage(DevMessage message)
	{
		if (IsErrorPopupEnabled())
		{
			foreach (var queuedMessage in MessageQueue)
			{
				// This compares with DevMessage.Equals, so whether two messages count as repeats
				// depends on that method.
				if (queuedMessage.Equals(message))
				{
					// Don't add repeats, the logs will get spammed.
					return;
				}
			}

			MessageQueue.Enqueue(message);
		}
	}

	public static void StretchBackdropSpriteAcrossScreen(UISprite backdrop, Transform transformToAnchorTo)
	{
		backdrop.leftAnchor.target = transformToAnchorTo;
		backdrop.rightAnchor.target = transformToAnchorTo;
		backdrop.topAnchor.target = transformToAnchorTo;
		backdrop.bottomAnchor.target = transformToAnchorTo;

		// the "-/+5" indices here are arbitrarily chosen, but does create a border that we can hide behind the overlay gameobject
		backdrop.leftAnchor.Set(0f, -5f);
		backdrop.rightAnchor.Set(1f, 5f);
		backdrop.topAnchor.Set(1f, 5f);
		backdrop.bottomAnchor.Set(0f, -5f);

		// The anchors are reset and updated after the targets and offsets change, so the new
		// layout applies right away.
		backdrop.ResetAnchors();
		backdrop.UpdateAnchors();
	}

	public static Rect GetScreenSpaceRectByRatio(float ratioStartX, float ratioStartY, float ratioEndX, float ratioEndY)
	{
		// Results are truncated to whole pixels. On 1920x1080, ratios 0.25 to 0.75 in x give x =
		// 480 and width = 960.
		int x = (int)(Screen.width * ratioStartX);
		int y = (int)(Screen.height * ratioStartY);

		int width = (int)((ratioEndX - ratioStartX) * Screen.width);
		int height = (int)((ratioEndY - ratioStartY) * Screen.height);

		return new Rect(x, y, width, height);
	}

	public static Vector3 GetScreenCenterInWorldSpace()
	{
		return CameraManager.Camera.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
	}

	public static Vector3 GetScreenCenterInScreenSpace()
	{
		return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
	}

	public static Rect GetWorldSpaceRectOfScreenByRatio(float ratioStartX, float ratioStartY, float ratioEndX, float ratioEndY)
	{
		Rect rectOfScreen = GetScreenSpaceRectByRatio(ratioStartX, ratioStartY, ratioEndX, ratioEndY);

		Vector3 worldMinXMinY = CameraManager.Camera.ScreenToWorldPoint(new Vector3(rectOfScreen.xMin, rectOfScreen.yMax, 0f));
		Vector3 worldMaxXMaxY = CameraManager.Camera.ScreenToWorldPoint(new Vector3(rectOfScreen.xMax, rectOfScreen.yMin, 0f));

		return new Rect(worldMinXMinY.x, worldMinXMinY.y, worldMaxXMaxY.x - worldMinXMinY.x, worldMaxXMaxY.y - worldMinXMinY.y);
	}

	public static Rect GetScreenSpaceRectOfSize(int pixelWidth, int pixelHeight)
	{
		// The rect is centred on the screen, and offsets are clamped to 0 when the size exceeds
		// the screen. A 1000 px width on a 1920 px screen gives x = 460.
		int offsetY = (Screen.height - pixelHeight) / 2;
		int offsetX = (Screen.width - pixelWidth) / 2;

		if (offsetY < 0) offsetY = 0;
		if (offsetX < 0) offsetX = 0;

		return new Rect(offsetX, offsetY, pixelWidth, pixelHeight);
	}

	/// <summary> Returns the GUI objects position in world space </summary>
	/// <param name="GuiObject">The GUI object we want to convert to world space</param>
	public static Vector3 GetWorldPositionOfGUI(GameObject GuiObject)
	{
		// This goes through screen space so the world point lines up on screen with the UI object
		// seen by the UI camera.
		Vector3 worldSpacePosition = CameraManager.Camera.ScreenToWorldPoint(UICamera.WorldToScreenPoint(GuiObject.transform.position));
		return worldSpacePosition;
	}

	public static float GuiPixelsToScreenPixels(int guiPixels)
	{
		Vector3 screenPointPosition = UICamera.WorldToScreenPoint(new Vector3((float)guiPixels, 0f, 0f));
		float screenPoints																	= screenPointPosition.x* GuiManager.k_NGUI_UIRootScale.x;
		return screenPoints;
	}



	/// <summary> Returns the GUI objects position in world space </summary>
	/// <param name="GuiObject">The GUI object we want to convert to world space</param>
	public static Vector3 GetUIParticleWorldSpacePositionOfGUI(GameObject GuiObject)
	{
		Vector3 worldSpacePosition = CameraManager.UIVFX_Camera.ScreenToWorldPoint(UICamera.WorldToScreenPoint(GuiObject.transform.position));
		return worldSpacePosition;
	}
}

/*
 * Offsets a layer's local x and y from its starting position by the accelerometer's smoothed rest
 * delta while the camera is considered still, and otherwise eases it back to that start. Start
 * records the origin, and LateUpdate picks one of the two updates each frame.
 */
using UnityEngine;

public class AccelerometerParallaxLayer : MonoBehaviour {
  /// <summary>
  /// Share of the remaining offset removed per LateUpdate while recentering: an offset of 1 becomes
  /// 0.7, then 0.49, so it shrinks geometrically per frame.
  /// </summary>
  private const float K_COLLAPSE_RATE = .3f;
  private static RangeF K_ACCELEROMETER_CLAMP = new RangeF(-1f, 1f);

  private Vector2 m_accelerometerShift = Vector2.zero;
  private Vector3 m_startingLocalPosition;

  [Space(10)]
  [Header("---Movement---")]
  public bool m_lockX;
  public bool m_lockY;
  [Space(10)]
  [Header("---Accelerometer Response ---")]
  [Tooltip("Set how sensitive the parallax layer will be to the accelerometer. Note that if X or Y are marked as locked above, the accelerometer won't affect those locked dimensions.")]
  [Range(-8f, 8f)]
  public float m_acclerometerSensitivity;
  
  void Start() {
    // Every later position is built from this origin, so moves made by other code after Start are
    // overwritten.
    m_startingLocalPosition = transform.localPosition;
  }

  void LateUpdate()  {
    if (Singleton<Accelerometer>.Instance != null) {
      if (Singleton<Accelerometer>.Instance.CameraConsideredStill) {
        Update_AccelerometerParallax();
      } else {
        Update_ZeroOutAccelerometerShift();
      }
    }
  }
  
  void Update_AccelerometerParallax() {
    float rawDeltaX = Singleton<Accelerometer>.Instance.CameraRestDeltaSmoothed.x;
    float rawDeltaY = Singleton<Accelerometer>.Instance.CameraRestDeltaSmoothed.y;


    rawDeltaX = K_ACCELEROMETER_CLAMP.ClampF(rawDeltaX);
    rawDeltaY = K_ACCELEROMETER_CLAMP.ClampF(rawDeltaY);
    // Clamped delta times sensitivity: a delta of 0.5 with sensitivity 4 shifts 2 units, and a
    // delta of 3 is clamped to 1, giving 4. A locked axis gets 0 and stays at its start.
    m_accelerometerShift = new Vector2(m_lockX ? 0f : rawDeltaX * m_acclerometerSensitivity, m_lockY ? 0f : rawDeltaY * m_acclerometerSensitivity);

    float resultX = m_startingLocalPosition.x + m_accelerometerShift.x;
    float resultY = m_startingLocalPosition.y + m_accelerometerShift.y;
    transform.localPosition = new Vector3(resultX, resultY, m_startingLocalPosition.z);
  }

  void Update_ZeroOutAccelerometerShift() {
    Vector3 amount_I_still_need_to_recenter_to_my_origin = (transform.localPosition - m_startingLocalPosition);

    float resultX = transform.localPosition.x - (amount_I_still_need_to_recenter_to_my_origin.x * K_COLLAPSE_RATE);
    float resultY = transform.localPosition.y - (amount_I_still_need_to_recenter_to_my_origin.y * K_COLLAPSE_RATE);
    transform.localPosition = new Vector3(resultX, resultY, m_startingLocalPosition.z);
  }
}

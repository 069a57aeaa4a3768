/*
 * Draws a circle outline in local space with a LineRenderer; CreatePoints fills segments + 1
 * points so the last point repeats the first and closes the loop.
 */
using UnityEngine;

public class CircleRender : MonoBehaviour
{
  public int segments;
  public int radius;
  private LineRenderer line;
  public bool show;

  void Start()
  {
    line = gameObject.GetComponent<LineRenderer>();
    line.positionCount = segments + 1;
    line.useWorldSpace = false;
    // Don't need to draw circle at start
    if (show)
    {
      CreatePoints(radius);
    }
  }

  public void Show(bool show)
  {
    gameObject.SetActive(show);
  }

  public void CreatePoints(int _radius, bool _show = true)
  {
    Show(_show);
    float x;
    float y;
    float z = 0f;

    // Points start at 20 degrees and step by 360/segments; with 4 segments the angles are 20, 110,
    // 200, 290 and 380, and 380 lands back on 20.
    float angle = 20f;

    for (int i = 0; i < (segments + 1); i++)
    {
      x = Mathf.Sin(Mathf.Deg2Rad * angle) * _radius;
      y = Mathf.Cos(Mathf.Deg2Rad * angle) * _radius;

      line.SetPosition(i, new Vector3(x, y, z));

      angle += (360f / segments);
    }

  }
}

/*
 * Holds a text value, a colour and a screen position for a 2D label, with a fixed 30 by 24 hit
 * area for mouse tests.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace PhantasmLib
{
  /// <summary>
  ///Contains text and draw positions + other related information.  
  ///Small class to help with 2d drawing. 
  /// </summary>
  public class UI_Element
  {
    private string value;
    private Color drawColor;
    private Vector2 drawpostion;
    private float width;
    private float height;
    private bool clickable;

    public UI_Element(string val, Vector2 pos, bool clickFlag, Color col)
    {
      value = val;
      drawpostion = pos;
      width = 30;
      height = 24;
      drawColor = col;
      clickable = clickFlag;
    }
    public void setValue(string newVal)
    {
      value = newVal;
    }
    public void setColor(Color newColor)
    {
      drawColor = newColor;
    }

    public string getValue()
    {
      return value;
    }
    public Color getColor()
    {
      return drawColor;
    }
    public Vector2 getPosition()
    {
      return drawpostion;
    }

    /// <summary>
    /// The hit area extends to the right of the position and is centred on it vertically, with
    /// strict bounds: at (100,50) a point hits when 100&lt;X&lt;130 and 38&lt;Y&lt;62.
    /// </summary>
    public bool collisionMouseText(int X, int Y)
    {
      if (X > drawpostion.X && X < drawpostion.X + width && Y > drawpostion.Y - height / 2 && Y < drawpostion.Y + height / 2)
      {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Subtracts increment, so a positive value moves the element up the screen.
    /// </summary>
    public void setYposition(int increment)
    {
      this.drawpostion.Y -= increment;
    }
  }
}

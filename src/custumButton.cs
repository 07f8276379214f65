/*
 * A 2D menu button with a normal texture and an optional pressed texture, loaded from
 * Content\WorkSpaceAssets. The caller sets depressedFlag, tests the mouse with
 * collisionButtonMouse, and calls draw inside an active SpriteBatch.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PhantasmLib
{
    public class custumButton
    {
        //2D textures for the buttons

        Texture2D Button;
        Texture2D DepressedButton;


        public bool depressedFlag;

        //Screen space position of the button

        Vector2 ButtonPos;



        //Initialize function

        public custumButton(GraphicsDevice device, string buttonName, string depressedButtonName, Vector2 pos)
        {
            // The constructor needs a normal texture, because the hit test reads its width and
            // height.
            Button = Asset_Handler.getTextureFromFilePath(".\\Content\\WorkSpaceAssets\\" + buttonName);

            if (depressedButtonName != null)
            {
                DepressedButton = Asset_Handler.getTextureFromFilePath(".\\Content\\WorkSpaceAssets\\" + depressedButtonName);
            }
            else
            {
                DepressedButton = null;
            }

            ButtonPos = pos;
            depressedFlag = false;
        }


        public bool collisionButtonMouse(int X, int Y)
        {
            // The bounds are strict, and the normal texture's size is used even while the button
            // is pressed. At (100,50) with a 40x20 texture, X from 101 to 139 and Y from 51 to 69
            // count as a hit.
            if ((X > ButtonPos.X) && (X < (ButtonPos.X + Button.Width)))
            {
                if ((Y > ButtonPos.Y) && (Y < (ButtonPos.Y + Button.Height)))
                {
                    return true;
                }
            }
            return false;
        }

        public void setYposition(int increment)
        {
            // Shifts the button vertically by the given number of pixels. A negative value moves
            // it up, and the hit area moves with it.
            ButtonPos.Y += increment;
        }


        public void draw(SpriteBatch SB)
        {
            // When the button is pressed but has no pressed texture, nothing is drawn.
            if (depressedFlag)
            {
                if (DepressedButton != null)
                {
                    SB.Draw(DepressedButton, ButtonPos, Color.White);
                }
            }
            else
            {
                SB.Draw(Button, ButtonPos, Color.White);
            }
        }
    }
}

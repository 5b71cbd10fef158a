using System.Drawing;
using MacForm;
using Xunit;

namespace garnolor.Tests
{
    public class RoundButtonTests
    {
        [Fact]
        public void PaintsBorderFillAndTransparentCorners()
        {
            using (RoundButton button = new RoundButton())
            using (Bitmap bitmap = new Bitmap(94, 29))
            {
                button.Size = bitmap.Size;
                button.BackColor = Color.Transparent;
                button.EXBorderColor = Color.Red;
                button.EXBorderSize = 3F;
                button.EXButtonColor = Color.Blue;
                button.EXText = "";

                button.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(47, 1).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(47, 14).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(0, 0).A);

                button.Enabled = false;
                button.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                Assert.NotEqual(Color.Blue.ToArgb(), bitmap.GetPixel(47, 14).ToArgb());
            }
        }
    }
}

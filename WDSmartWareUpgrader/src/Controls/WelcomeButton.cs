using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader.Controls
{
    public class WelcomeButton : PrimaryButton
    {
        /// <summary>
        /// The base constructor runs first and sets up the Primary colours and the standard font.
        /// Only the font is replaced here.
        /// </summary>
        public WelcomeButton():base()
        {
            //  Small override to make the lead-in buttons stand out.
            this.Font = FontMgr.RetrieveFont(FontMgr.FontButtonLarge);
        }
    }
}

/*
 * Wraps CADdy's paragraph text style pool ("XParaTxtStyle") and its 2D text factory to list style
 * names, build styles and fonts, and create and place text. Style names are mapped between the
 * display name "Standardstil" and an empty internal name. A caller typically gets a style from
 * CreateOpTextStyle and a font from GetOpFont, passes both to CreateText, then calls PlaceText to
 * set alignment and position.
 */
using System.Collections.Generic;
using System.Linq;

namespace CADdyAddIn
{
    class UtilsText
    {
        /// <summary>
        /// Display name shown for the style whose internal name is empty.
        /// </summary>
        static string defaultStyleName = "Standardstil";

        /// <summary>
        /// Maps the display name back to the internal one, e.g. "Standardstil" becomes "" and "A"
        /// stays "A"; a null argument throws because Equals is called on it.
        /// </summary>
        internal static string InternalTextStyleName(string styleName)
        {
            if (styleName.Equals(defaultStyleName))
                return "";
            return styleName;
        }

        /// <summary>
        /// Inverse of InternalTextStyleName: "" becomes "Standardstil" and any other name,
        /// including null, is returned unchanged.
        /// </summary>
        internal static string FriendlyTextStyleName(string styleName)
        {
            if (styleName == "")
                return defaultStyleName;
            return styleName;
        }

        internal static List<string> GetTextStyleNames(bool friendlyName)
        {
            var opFrameOptionsPool = CADdy.FrameManager.OptionsPools.Find("XParaTxtStyle");
            var opFrameOptions = opFrameOptionsPool.Current;
            var name = opFrameOptions.Name;
            var count = opFrameOptionsPool.Count;
            var styleNames = new string[count];
            // The pool is indexed from 1, so result slot i holds pool entry i + 1; a count of zero
            // yields an empty list.
            for (int i = 0; i < count; i++)
            {
                opFrameOptions = opFrameOptionsPool[i + 1];
                // With friendlyName set, the empty internal name appears as "Standardstil".
                string styleName = friendlyName ? FriendlyTextStyleName(opFrameOptions.Name) : opFrameOptions.Name;
                styleNames[i] = styleName;
            }
            var res = styleNames.ToList();
            return res;
        }

        internal static string GetCurrentTextStyleName(bool friendlyName)
        {
            var opFrameOptionsPool = CADdy.FrameManager.OptionsPools.Find("XParaTxtStyle");
            var opFrameOptions = opFrameOptionsPool.Current;
            // Reads the name of the pool's current entry rather than one chosen by name.
            return friendlyName ? FriendlyTextStyleName(opFrameOptions.Name) : opFrameOptions.Name;
        }

        internal static CADDYMODELLib.CADdyOpTextStyle CreateOpTextStyle(string styleName, double factor)
        {
            var opTextStyle = CADdy.Factory2D.CreateOpTextStyleFromTextOptions(styleName);
            // Scaling is skipped when factor is within MinDist of 1; factor 2 doubles height,
            // width, character distance and line distance, and 0.5 halves them.
            if (System.Math.Abs(factor - 1) > CADdy.MinDist)
            {
                opTextStyle.Height *= factor;
                opTextStyle.Width *= factor;
                opTextStyle.Distance *= factor;
                opTextStyle.LineDistance *= factor;
            }
            return opTextStyle;
        }

        internal static CADDYMODELLib.CADdyOpFont GetOpFont(string styleName)
        {
            var opFontManager = CADdy.ModelManager.OpFontManager;
            var opFont = opFontManager.FontFromTextOptions(styleName);
            // When no font matches the style's text options, the current font is used so the
            // caller never gets null from here.
            if (opFont == null)
                return opFontManager.CurrentFont;
            return opFont;
        }

        internal static CADDYMODELLib.ICADdyOp2DText CreateText(string text, CADDYMODELLib.CADdyOpTextStyle style, CADDYMODELLib.CADdyOpFont font)
        {
            // The text is created at the origin with angle 0; PlaceText sets the final position.
            var pos = CADdy.DataTypesManager.Create2DPosition(0, 0);
            var angle = CADdy.DataTypesManager.CreateAngle(0);
            var opText = CADdy.Factory2D.CreateOp2DText(pos, angle, text, style);
            opText.Font = font;
            return opText;
        }

        internal static void PlaceText(CADDYMODELLib.ICADdyOp2DText opText, CADDYDATATYPESLib.CADdy2DPosition pos, CADDYMODELLib.tagTEXTJUSTIFICATION hori, CADDYMODELLib.tagTEXTBASE vert)
        {
            // The flags are set on this style object, which is then assigned back to opText before
            // the position is set.
            var textStyle = opText.TextStyle;
            // Enum values other than the three listed leave the justification flags as they are.
            switch (hori)
            {
                case CADDYMODELLib.tagTEXTJUSTIFICATION.TEXT_LEFT: textStyle.JustifyLeft = 1; break;
                case CADDYMODELLib.tagTEXTJUSTIFICATION.TEXT_CENTER: textStyle.JustifyCenter = 1; break;
                case CADDYMODELLib.tagTEXTJUSTIFICATION.TEXT_RIGHT: textStyle.JustifyRight = 1; break;
            }
            switch (vert)
            {
                case CADDYMODELLib.tagTEXTBASE.TEXT_BOTTOM: textStyle.BaseBottom = 1; break;
                case CADDYMODELLib.tagTEXTBASE.TEXT_MIDDLE: textStyle.BaseCenter = 1; break;
                case CADDYMODELLib.tagTEXTBASE.TEXT_TOP: textStyle.BaseTop = 1; break;
            }
            opText.TextStyle = textStyle;
            opText.Position = pos;
        }

        void RetrieveTextOptions(string styleName)
        {
            // Looks up the named entry and falls back to the pool's current entry when the name is
            // not found.
            var opFrameOptionsPool = CADdy.FrameManager.OptionsPools.Find("XParaTxtStyle");
            var opFrameOptions = opFrameOptionsPool.Find(styleName);
            if (opFrameOptions == null)
                opFrameOptions = opFrameOptionsPool.Current;
            // The options entry is cast to ICADdyObject so its settings can be read by key with
            // get_Value.
            CADDYMODELLib.ICADdyObject opObject = (CADDYMODELLib.ICADdyObject)opFrameOptions;
            var oAngle = opObject.get_Value("Angle");
            var oAngleShearItalic = opObject.get_Value("AngleShearItalic");
            var oHeight = opObject.get_Value("dHeight");
            var oWidth = opObject.get_Value("dWidth");
            var oDistance = opObject.get_Value("dDistance");
            var oLineDistance = opObject.get_Value("dLineDistance");
            var oBoxExtend = opObject.get_Value("dBoxExtend");
            var oStyle = opObject.get_Value("eStyle");
            var oJustify = opObject.get_Value("eJustify");
            var oBase = opObject.get_Value("eBase");
            var oScore = opObject.get_Value("eScore");
            var oFlags = opObject.get_Value("eFlags");
            var oMirror = opObject.get_Value("eMirror");
        }
    }
}

/*
 * Reads and writes a small XML movement script and parses point text. ReadScript deserializes an
 * AutoScript and returns its Move, WriteScript saves a fixed sample move, and GetPointFromString
 * turns "x, y" text, like the sample End value, into a Point.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using QuaviTix;

namespace Lanvania.Automation
{
   public static class Scripts 
    {   
       public static AutoMove ReadScript(String path)
       {
           XmlSerializer s = new XmlSerializer(typeof(AutoScript));

           using (FileStream fs = File.OpenRead(path))
           using (XmlReader reader = XmlReader.Create(fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
           {
               AutoScript scr = s.Deserialize(reader) as AutoScript;
               // If the cast gives null, control falls through to return null; a file without a
               // Move element also yields null.
               if (scr != null) return scr.Move;
           }
           return null;
       }
       public static void WriteScript(String path)
       {
           AutoScript script = new AutoScript()
           {
              Move = new AutoMove()
              {
                  MoveType = "bounce",
                  End = "100, 100",
                  Time = 1000
              }
           };

           XmlSerializer s = new XmlSerializer(typeof(AutoScript));

           using (FileStream fs = File.OpenWrite(path))
           {
              s.Serialize(fs,script);
           }
       }

       public class AutoScript
       {
          public AutoMove Move { get; set; }
       }

       public class AutoMove
       {
           public string MoveType { get; set; }
           public string End      { get; set; }
           public uint Time       { get; set; }
       }

       public static Point GetPointFromString(string point)
       {
           // Only the first two comma parts are used. For example, "100, 100" trims to "100" and
           // "100" and gives Point(100, 100). Text with no comma throws at p[1], and extra parts
           // are ignored.
           var p = point.Split(',');
       
           var sx = p[0].Trim();
           var sy = p[1].Trim();

           double x, y;
          
           if (!(double.TryParse(sx, out x) && double.TryParse(sy, out y)))
           {
               throw new Exception("Invalid Point Conversion Exception");
           }
           return new Point(x, y);
       }
    }
}

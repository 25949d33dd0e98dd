/*
 * Turns Australian and New Zealand phone numbers into a digits-only international form and shows
 * Australian numbers again in local style. FormatNumberAU and FormatNumberNZ remove the non-digits
 * and use the length and leading digits to tell an international, a national or a short local
 * number. A short local number needs the area code aac, and each formatter returns the
 * country-code form or null. FormatNumber chooses by country code and turns null into an empty
 * string, and LocalFormat passes that result to LocalFormatAU for display.
 */
using System;

namespace CyveTra.IO
{
    public static class LegacyTel
    {
        /// <summary>
        /// Only cc AU produces output; any other country, and any number that cannot be normalised,
        /// gives an empty string.
        /// </summary>
        public static string LocalFormat(string ph, string cc, string aac)
        {
          string local = "";
          if (cc=="AU") {
            local = LocalFormatAU(FormatNumber(ph, cc, aac));
            if (local==null) {  // no local number possible
				local = "";
			}
          }
          return local;
        }

        public static string LocalFormatAU(string num)
        {
          int lnum = num.Length;
          // Shorter input, including the empty string that FormatNumber returns on failure, cannot
          // hold a country code plus a number.
          if (lnum<6) {
            return null;
          }
          String cc = num.Substring(0, 2);
          String fnum = num.Substring(2, 1);
          // For 11 digits starting with 61, a mobile (third digit 4) such as 61412345678 becomes
          // 0412 345 678, and any other number such as 61212345678 becomes (02) 1234 5678.
          if (lnum == 11 && cc == "61") {
            if (fnum == "4") {
              return "0"+num.Substring(2, 3)+" "+num.Substring(5, 3)+" "+num.Substring(8, 3);
            } else {
     			return "(0"+num.Substring(2, 1)+") "+num.Substring(3, 4)+" "+num.Substring(7, 4);
			}
          }
          else if (lnum == 12 && cc == "61") {
            // Twelve digits are 61 followed by a 13 or 18 number, so 611300123456 gives 1300 123
            // 456.
            return num.Substring(2, 4)+" "+num.Substring(6, 3)+" "+num.Substring(9, 3);
          }
          else if (lnum == 8 && cc == "61") {
            // Eight digits are 61 plus a six-digit 13 number, so 61131234 gives 131 234.
            return  num.Substring(2, 3)+" "+num.Substring(5,3);
          }
          // Any other length or prefix is returned without formatting.
          return num;

        }

        /// <summary>
        /// allowX is used only for AU, and NZ numbers ignore it.
        /// </summary>
        public static string FormatNumber(string ph, string cc, string aac, bool allowX=false)
        {
			string number = "";
			if (cc=="AU") {
                number = FormatNumberAU(ph, aac, allowX);
                if (number==null) {
					number = "";
				}
			}
            else if (cc == "NZ")
            {
                number = FormatNumberNZ(ph, aac);
                if (number == null)
                {
                    number = "";
                }
            }
			return number;
        }

        /// <summary>
        /// Only the ASCII digits 0 to 9 count, and an empty string returns true.
        /// </summary>
        private static bool is_numeric(string txt)
        {
            int lNum = txt.Length;
            for (int i=0; i<lNum; i++) {
                char tc = txt[i];
                if (tc<'0' || tc>'9') {
                    return false;
                }
            }
            return true;
 
        }

        public static string FormatNumberAU(string num, string aac="", bool allowX=false)
        {
          int lNum = num.Length;
          string wNum = "";
          int i;
          // Keeps only the digits, plus X when allowX is set, so "(02) 9876-5432" becomes
          // "0298765432".
          for (i=0; i<lNum; i++) {
            string chr = num.Substring(i, 1);
            if (is_numeric(chr) || (allowX && chr=="X")) {
              wNum += chr;
            }
          }
          num = wNum;
          lNum = num.Length;
          // Nine digits without a leading 0 are taken as a national number missing its trunk 0, so
          // 298765432 becomes 0298765432.
          if (lNum==9 && num.Substring(0, 1) != "0") {
            num = "0" + num;
            lNum++;
          }
          // The first two digits are the area code with its trunk 0 for national numbers, or 61
          // for international ones; the value is empty for two digits or fewer.
          string aacL = (lNum>2) ? num.Substring(0, 2) : "";
          if (lNum==11) {
            if (aacL=="61") {
                return num;
            } else {
              return null;
            }
          } else if (lNum==12 && aacL=="61") {
            // A 12-digit international number is accepted only when it is a 13 or 18 number.
            string cc2w = num.Substring(2, 2);
            if (cc2w == "13" || cc2w == "18") {
              return num;
            } else {
              return null;
			}
          }
          else if (lNum==10) {
            // Area codes 02, 03, 04, 07 and 08 lose the trunk 0 and gain 61, so 0298765432 becomes
            // 61298765432, while 13 and 18 numbers keep all ten digits, so 1300123456 becomes
            // 611300123456.
            if (aacL=="02" || aacL=="03" || aacL=="04" || aacL=="07" || aacL=="08" || (allowX && aacL=="XX")) {
              return "61"+num.Substring(1);
            } else if (aacL=="18" || aacL=="13") {
              return "61"+num;
            } else {
              return null;
            }
          }
          else if (lNum==6 && aacL=="13") {
            // Six-digit 13 numbers gain the country code, so 131234 becomes 61131234.
            return "61"+num;
          }
          else if (lNum==8 && aacL=="61") {
            return num;
          }
          else if (lNum==8 && aac.Length > 0) {
            // A two-digit aac such as 02 becomes 612 by dropping its 0, and a longer aac is used
            // as given, so 98765432 with aac 02 gives 61298765432.
            if (aac.Length == 2) {
              aac = "61"+aac.Substring(1, 1);
            }
            return aac+num;
          }
          // Any other length, including empty input, gives null, which FormatNumber turns into an
          // empty string.
          return null;

        }

        public static string FormatNumberNZ(string num, string aac="")
        {
          int lNum = num.Length;
          string wNum = "";
          int i;
          for (i=0; i<lNum; i++) {
            string chr = num.Substring(i, 1);
            if (is_numeric(chr)) {
              wNum += chr;
            }
          }
          num = wNum;
          lNum = num.Length;
          // Eight digits without a leading 0 gain the trunk 0, which makes nine.
          if (lNum==8 && num.Substring(0, 1) != "0") {
            num = "0" + num;
            lNum++;
          }
          string aacL = (lNum>2) ? num.Substring(0, 2) : "";
          if (lNum==10) {
            if (aacL=="64") {
                return num;
            } else {
              return null;
            }
          }
          else if (lNum==9) {
            if (aacL.StartsWith("0")) {
              // Nine-digit national numbers swap their leading 0 for 64, so 091234567 becomes
              // 6491234567.
              return "64"+num.Substring(1);
            } else {
              return null;
			}
          }
          else if (lNum==7 && aac.Length > 0) {
            // Seven-digit local numbers take the area code, with aac 09 becoming 649, so 1234567
            // gives 6491234567.
            if (aac.Length == 2) {
              aac = "64"+aac.Substring(1, 1);
            }
            return aac+num;
          }
          return null;

        }

    }



}

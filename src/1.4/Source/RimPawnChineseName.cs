/*
 * Replaces the names of generated humanlike pawns with Chinese names read from text files, and
 * gives newborns a parent's family name. The static constructor finds the mod's folder, loads four
 * name lists, then installs the Harmony postfixes. Two postfixes on the name generator call
 * GenChineseName, which picks a weighted random family name through MathUtil and a uniform given
 * name that matches the pawn's gender. A third postfix, on birth, rebuilds the child's name around
 * the parent's family name. The lists are shared static state, filled once before patching.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using HarmonyLib;
using RimWorld;
using Verse;
using System.Reflection;
using System.Linq;

namespace RimPawnChineseName
{
    [StaticConstructorOnStartup]
    public static class Startup
    {
        public static readonly string rootPath;

        private static List<string> Male_First;
        private static List<string> Female_First;
        private static List<string> Last;
        private static List<string> Unisex_Nick;
        private static Random rd;
        static Startup() 
        {
            // First throws if no installed mod has this exact name, which aborts the static
            // constructor.
            rootPath = ModLister.AllInstalledMods.First<ModMetaData>( m => m.Name == "中文人物名字").RootDir.FullName;
            rd = new Random();
            // Lists must be loaded before PatchAll, because every postfix reads them.
            GenAllNameFromFile();
            new Harmony("rimworld.rimpawnchinesename.patch").PatchAll(Assembly.GetExecutingAssembly());

        }
        private static bool HasChinese(string str)
        {
            // Matches any character in U+4E00 to U+9FA5, the core CJK ideograph block.
            return Regex.IsMatch(str, @"[\u4e00-\u9fa5]");
        }


        /// <summary>
        /// GenChineseName stores the family name in First, so this returns the father's family
        /// name, else the mother's, or null with no known parent.
        /// </summary>
        private static string GetLastNameByParent(Pawn pawn)
        {
            Pawn father = ParentRelationUtility.GetFather(pawn);
            if (father != null)
            {
                return (father.Name as NameTriple).First;
            }
            Pawn mother = ParentRelationUtility.GetMother(pawn);
            if (mother != null)
            {
                return (mother.Name as NameTriple).First;
            }
            return null;
        }
        
        /// <summary>
        /// Returns null when a required list is empty or the pawn is not humanlike, which tells
        /// callers to keep the existing name.
        /// </summary>
        private static NameTriple GenChineseName(Pawn pawn)
        {
            NameTriple oldName = pawn.Name as NameTriple;
            if (oldName == null)
            {
                oldName = new NameTriple("", "", "");
            }
            if (Male_First.Count == 0 || Female_First.Count == 0 || Last.Count == 0)
            {
                Log.Message("No Name to Replace");
                return null;
            }
            if (!pawn.RaceProps.Humanlike)
            {
                return null;
            }
            
            string lastname = Last[0];
            try
            {
                // Draws a log-normal-weighted value in [0.5, Count-1] that is truncated to an
                // index. For example, with 300 surnames sigma is 100, the density falls off
                // roughly as 1/x, and lines near the top of the file are picked far more often.
                int index = (int)MathUtil.Random_Normal(0.1, Last.Count / 3, 0.5, Last.Count - 1);
                if (index >= Last.Count)
                {
                    index = Last.Count - 1;
                }
                lastname = Last[index];
            }
            catch (Exception)
            {
                Log.Error("@@@GenChineseName Random Last Name ERROR");
            }
            

            string firstname = "";
            // A pawn with neither gender keeps an empty given name, so the old or blank triple is
            // returned unchanged.
            if (pawn.gender == Gender.Female)
            {
                firstname = Female_First[rd.Next(0,Female_First.Count)];
            }
            else if (pawn.gender == Gender.Male)
            {
                firstname = Male_First[rd.Next(0, Male_First.Count)];
            }
            if (!firstname.NullOrEmpty())
            {
                // Family name goes in First, family plus given name in Nick, and the given name in
                // Last.
                oldName = new NameTriple(lastname, lastname + firstname, firstname);
            }
            return oldName;
        }
        /// <summary>
        /// Reads one name per line. On any error it logs and returns what was read so far, possibly
        /// an empty list, instead of throwing.
        /// </summary>
        private static List<string> ReadNameFile(string filename)
        {
            string file = Path.Combine(rootPath, "Languages", "ChineseSimplified", "Names", filename);
            List<string> nameList = new List<string>();
            try
            {
                using (StreamReader sr = new StreamReader(file))
                {                    
                    String line;
                    while ((line = sr.ReadLine()) != null) {
                        nameList.Add(line);
                    }
                }
            }
            catch (Exception)
            {
                Log.Error("@@@ReadNameFile ERROR"+file);
            }
            return nameList;
        }
        private static void GenAllNameFromFile()
        {
            Male_First = ReadNameFile("First_Male.txt");
            Female_First = ReadNameFile("First_Female.txt");
            Last = ReadNameFile("Last.txt");
            Unisex_Nick = ReadNameFile("Nick_Unisex.txt");
        }

        [HarmonyPatch(typeof(PawnBioAndNameGenerator), "GiveAppropriateBioAndNameTo", MethodType.Normal)]
        private class PatchGiveAppropriateBioAndNameTo
        {
            public static void Postfix(Pawn pawn, string requiredLastName, FactionDef factionType, bool forceNoBackstory = false, bool newborn = false, XenotypeDef xenotype = null)

            {
                // A non-newborn pawn whose name already contains Chinese characters keeps it; a
                // newborn is always renamed.
                if (!newborn)
                {
                    string name = (pawn.Name as NameTriple).ToString();

                    if (HasChinese(name))
                    {
                        return;
                    }
                }
                NameTriple newName = GenChineseName(pawn);
                if (newName != null)
                {
                    pawn.Name = newName;
                }
            }
        }

        [HarmonyPatch(typeof(PawnBioAndNameGenerator), "GeneratePawnName", MethodType.Normal)]
        private class PatchGeneratePawnName
        {
            public static void Postfix( ref Name __result, Pawn pawn, NameStyle style = NameStyle.Full, string forcedLastName = null, bool forceNoNick = false, XenotypeDef xenotype = null)

            {
                // Overrides every generated name for humanlike pawns, whatever style or forced
                // last name was requested.
                NameTriple newName = GenChineseName(pawn);
                if (newName != null)
                {
                    __result = newName;
                }
            }
        }

        [HarmonyPatch(typeof(PregnancyUtility), "ApplyBirthOutcome", MethodType.Normal)]
        private class PatchApplyBirthOutcome
        {
            public static void Postfix( ref Thing __result)
            {
                Pawn child = __result as Pawn;
                if (child == null || !child.RaceProps.Humanlike)
                {
                    return;
                }
                string parentLastName = GetLastNameByParent(child);
                NameTriple name = child.Name as NameTriple;
                if (parentLastName.NullOrEmpty() || name == null)
                {
                    return;
                }
                // The child's Last holds its given name, so a parent family name "A" and a given
                // name "B" give NameTriple("A", "AB", "B").
                string fullName = parentLastName + name.Last;
                child.Name = new NameTriple(parentLastName, fullName, name.Last);
                __result = child;

            }
        }
    }

    public static class MathUtil
    {
        /// <summary>
        /// Ticks/10000 is milliseconds, truncated to int for the seed.
        /// </summary>
        public static Random rd = new Random((int)(DateTime.Now.Ticks / 10000));
        /// <summary>
        /// Uniform draw at four-decimal resolution with max exclusive: (0.5, 3) samples integers
        /// 5000..29999, then divides by 10000.
        /// </summary>
        public static double AverageRandom(double min, double max)
        {
            int minInteger = (int)(min * 10000);
            int maxInteger = (int)(max * 10000);
            int randomInteger = rd.Next(minInteger, maxInteger);
            return randomInteger / 10000.0;
        }
        /// <summary>
        /// Log-normal density at x; x must be positive, because Log(x) is taken.
        /// </summary>
        public static double Normal(double x, double miu, double sigma)
        {
            return 1.0 / (x * Math.Sqrt(2 * Math.PI) * sigma) * Math.Exp(-1 * (Math.Log(x) - miu) * (Math.Log(x) - miu) / (2 * sigma * sigma));
        }

        /// <summary>
        /// Rejection sampling: x is uniform in [min, max), and d is uniform below the density at x
        /// = miu. The loop repeats until d falls at or under the density at x.
        /// </summary>
        public static double Random_Normal(double miu, double sigma, double min, double max)
        {
            double x;
            double d;
            double y;
            do
            {
                x = AverageRandom(min, max);
                y = Normal(x, miu, sigma);
                d = AverageRandom(0, Normal(miu, miu, sigma));
            } while (d > y);
            return x;
        }
    }
}

// Stand-in for RimWorld, the game that hosts this mod; the game itself is not rebuilt.
// It holds only the members the mod calls, each doing the game's plain part, and the game's part of starting a mod.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using RimWorld;
using Verse;

namespace Verse
{
    public class StaticConstructorOnStartup : Attribute
    {
    }

    public class ModMetaData
    {
        public string Name;
        public DirectoryInfo RootDir;
    }

    public static class ModLister
    {
        public static List<ModMetaData> AllInstalledMods = new List<ModMetaData>();
    }

    public static class Log
    {
        /// <summary>
        /// Unlike the game, which writes to its own log, this stub writes only to the console.
        /// </summary>
        public static void Message(string text)
        {
            Console.WriteLine(text);
        }

        public static void Error(string text)
        {
            Console.WriteLine("ERROR: " + text);
        }
    }

    public static class GenText
    {
        public static bool NullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }
    }

    public enum Gender
    {
        Male,
        Female
    }

    public class Name
    {
    }

    public class NameTriple : Name
    {
        public string First;
        public string Nick;
        public string Last;

        public NameTriple(string first, string nick, string last)
        {
            First = first;
            Nick = nick;
            Last = last;
        }

        public override string ToString()
        {
            return First + " '" + Nick + "' " + Last;
        }
    }

    public class RaceProperties
    {
        public bool Humanlike;
    }

    public class Thing
    {
    }

    public class Pawn : Thing
    {
        public Name Name;
        public Gender gender;
        public RaceProperties RaceProps = new RaceProperties();
        public Pawn father;
        public Pawn mother;
    }

    public static class Program
    {
        // The game's part of starting mods: each folder's name from About/About.xml, the DLLs in its 1.4/Assemblies/,
        // then the static constructor of every type marked [StaticConstructorOnStartup].
        public static void LoadMods(params string[] modFolders)
        {
            List<Assembly> assemblies = new List<Assembly>();
            foreach (string folder in modFolders)
            {
                string name = XDocument.Load(Path.Combine(folder, "About", "About.xml")).Root.Element("name").Value;
                ModLister.AllInstalledMods.Add(new ModMetaData { Name = name, RootDir = new DirectoryInfo(folder) });
                foreach (string dll in Directory.GetFiles(Path.Combine(folder, "1.4", "Assemblies"), "*.dll"))
                {
                    assemblies.Add(Assembly.LoadFrom(dll));
                }
            }
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.IsDefined(typeof(StaticConstructorOnStartup), false))
                    {
                        RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    }
                }
            }
        }

        public static void Main(string[] args)
        {
            LoadMods(args);
            List<Pawn> pawns = new List<Pawn>();
            for (int i = 0; i < 4; i++)
            {
                Pawn pawn = new Pawn { gender = i % 2 == 0 ? Gender.Male : Gender.Female, RaceProps = { Humanlike = true } };
                PawnBioAndNameGenerator.GiveAppropriateBioAndNameTo(pawn, null, null);
                Console.WriteLine(pawn.gender + ": " + pawn.Name);
                pawns.Add(pawn);
            }
            Pawn newborn = (Pawn)PregnancyUtility.ApplyBirthOutcome(pawns[1], pawns[0]);
            Console.WriteLine("Newborn of " + pawns[0].Name + " and " + pawns[1].Name + ": " + newborn.Name);
        }
    }
}

namespace RimWorld
{
    public class FactionDef
    {
    }

    public class XenotypeDef
    {
    }

    public enum NameStyle
    {
        Full
    }

    public static class ParentRelationUtility
    {
        /// <summary>
        /// This stub reads a plain field, where the game finds parents through the pawn's
        /// relations.
        /// </summary>
        public static Pawn GetFather(Pawn pawn)
        {
            return pawn.father;
        }

        public static Pawn GetMother(Pawn pawn)
        {
            return pawn.mother;
        }
    }

    public static class PawnBioAndNameGenerator
    {
        public static void GiveAppropriateBioAndNameTo(Pawn pawn, string requiredLastName, FactionDef factionType, bool forceNoBackstory = false, bool newborn = false, XenotypeDef xenotype = null)
        {
            // This stub only sets a name and ignores factionType, forceNoBackstory and newborn,
            // while the game also gives backstories.
            pawn.Name = GeneratePawnName(pawn, NameStyle.Full, requiredLastName, false, xenotype);
        }

        public static Name GeneratePawnName(Pawn pawn, NameStyle style = NameStyle.Full, string forcedLastName = null, bool forceNoNick = false, XenotypeDef xenotype = null)
        {
            // This stub always gives John or Mary, nicknamed the same, with Smith unless
            // forcedLastName is set, where the game draws names at random.
            string first = pawn.gender == Gender.Female ? "Mary" : "John";
            return new NameTriple(first, first, forcedLastName ?? "Smith");
        }
    }

    public static class PregnancyUtility
    {
        // The newborn of geneticMother and father, named as a newborn.
        public static Thing ApplyBirthOutcome(Pawn geneticMother, Pawn father)
        {
            // This stub always makes a female humanlike baby, where the game decides the baby's
            // sex.
            Pawn newborn = new Pawn { gender = Gender.Female, RaceProps = { Humanlike = true }, mother = geneticMother, father = father };
            PawnBioAndNameGenerator.GiveAppropriateBioAndNameTo(newborn, null, null, false, true);
            return newborn;
        }
    }
}

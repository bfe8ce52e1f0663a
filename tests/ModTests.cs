/*
 * Loads the mod under src once through the game's start sequence, then checks names from the
 * game's naming and birth methods and one random helper. The stub game names every pawn John or
 * Mary Smith, so the naming assertions pass only if the loaded mod changes what those methods
 * return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RimWorld;
using Verse;
using Xunit;

namespace RimPawnChineseName.Tests
{
    // Loads the mod folder src as the stand-in game's start does, then calls the game's methods.
    public class ModTests
    {
        /// <summary>
        /// Climbs four levels up from the test binaries' folder to reach src, so the path depends
        /// on how deep the build output sits.
        /// </summary>
        private static readonly string ModFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "src");

        /// <summary>
        /// A static constructor runs once, before the first test touches the class, so the mod is
        /// loaded and its startup types run only once.
        /// </summary>
        static ModTests()
        {
            Program.LoadMods(ModFolder);
        }

        private static List<string> Names(string filename)
        {
            return new List<string>(File.ReadAllLines(Path.Combine(ModFolder, "Languages", "ChineseSimplified", "Names", filename)));
        }

        [Fact]
        public void GeneratedPawnsGetSurnameAndGivenNameOfTheirGender()
        {
            foreach (Gender gender in new[] { Gender.Male, Gender.Female })
            {
                Pawn pawn = new Pawn { gender = gender, RaceProps = { Humanlike = true } };
                PawnBioAndNameGenerator.GiveAppropriateBioAndNameTo(pawn, null, null);
                NameTriple name = (NameTriple)pawn.Name;
                // The surname is held in First and the given name in Last, so the checks cross the
                // file names on purpose.
                Assert.Contains(name.First, Names("Last.txt"));
                Assert.Contains(name.Last, Names(gender == Gender.Male ? "First_Male.txt" : "First_Female.txt"));
                // The nickname is the full name, surname first, as in 司马 plus 懿 giving 司马懿.
                Assert.Equal(name.First + name.Last, name.Nick);
            }
        }

        [Fact]
        public void PawnThatIsNotHumanlikeKeepsTheGamesName()
        {
            Name name = PawnBioAndNameGenerator.GeneratePawnName(new Pawn { gender = Gender.Male });
            // RaceProps.Humanlike is false by default, and the name must contain no CJK character.
            Assert.DoesNotMatch(@"[\u4e00-\u9fa5]", name.ToString());
        }

        [Fact]
        public void NewbornTakesFathersSurnameElseMothers()
        {
            Pawn father = new Pawn { Name = new NameTriple("司马", "司马懿", "懿") };
            Pawn mother = new Pawn { Name = new NameTriple("欧阳", "欧阳娜", "娜") };
            NameTriple name = (NameTriple)((Pawn)PregnancyUtility.ApplyBirthOutcome(mother, father)).Name;
            Assert.Equal("司马", name.First);
            Assert.Equal("司马" + name.Last, name.Nick);
            // With no father, the surname falls back to the mother's, 欧阳.
            name = (NameTriple)((Pawn)PregnancyUtility.ApplyBirthOutcome(mother, null)).Name;
            Assert.Equal("欧阳", name.First);
        }

        [Fact]
        public void RandomNormalStaysWithinMinAndMaxAndLeansLow()
        {
            int low = 0;
            for (int i = 0; i < 1000; i++)
            {
                double x = MathUtil.Random_Normal(0.1, 20, 0.5, 59);
                Assert.InRange(x, 0.5, 59);
                if (x < 30)
                {
                    low++;
                }
            }
            // Besides staying within 0.5 and 59, more than 700 of 1000 draws must fall below 30.
            Assert.True(low > 700, low + " of 1000 draws below the middle");
        }
    }
}

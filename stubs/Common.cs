// Stand-in of the game: texts, messages, randomness and small library helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace TaleWorlds.Localization
{
    /// <summary>A text: a leading {=id} localisation id is dropped, and {NAME} variables are filled from GameTexts.</summary>
    public class TextObject
    {
        private static readonly Regex localisationId = new Regex(@"^\{=[^}]*\}");
        private static readonly Regex variable = new Regex(@"\{([A-Za-z0-9_.]+)\}");
        private readonly string value;
        private readonly Dictionary<string, object> attributes;

        public TextObject(string value = "", Dictionary<string, object> attributes = null)
        {
            this.value = value ?? "";
            this.attributes = attributes;
        }

        public override string ToString() => variable.Replace(localisationId.Replace(value, ""), m =>
            attributes != null && attributes.TryGetValue(m.Groups[1].Value, out object a) ? a.ToString()
            : TaleWorlds.Core.GameTexts.GetVariable(m.Groups[1].Value) is string v ? localisationId.Replace(v, "") : m.Value);
    }
}

namespace TaleWorlds.Core
{
    public static class GameTexts
    {
        private static readonly Dictionary<string, string> variables = new Dictionary<string, string>();

        public static void SetVariable(string tag, string value) => variables[tag] = value;
        public static void SetVariable(string tag, int value) => SetVariable(tag, value.ToString());
        public static string GetVariable(string tag) => variables.TryGetValue(tag, out string v) ? v : null;
        /// <summary>
        /// The text is the id itself, with "." and the variation appended when one is given, so
        /// FindText("str_x", "a") shows str_x.a; the game instead looks up the stored string with
        /// that id.
        /// </summary>
        public static TextObject FindText(string id, string variation = null) => new TextObject(variation == null ? id : id + "." + variation);
    }

    public class InformationMessage
    {
        public InformationMessage(string information) : this(information, default) { }
        public InformationMessage(string information, Color color) { Information = information; Color = color; }
        public string Information { get; }
        public Color Color { get; }
    }

    public static class InformationManager
    {
        /// <summary>
        /// Only the message's text is kept, in the current campaign's list that Messages reads, and
        /// its color is dropped; the game shows the message to the player instead.
        /// </summary>
        public static void DisplayMessage(InformationMessage message) => Campaign.Current.messages.Add(message.Information);
        /// <summary>The messages shown to the player in this campaign.</summary>
        public static IReadOnlyList<string> Messages => Campaign.Current.messages.ToList();
    }

    public static class MBRandom
    {
        /// <summary>The source of the game's rolls.</summary>
        public static Random Random { get; set; } = new Random();
        public static int RandomInt(int maxValue) => Random.Next(maxValue);
        public static float RandomFloatRanged(float maxValue) => (float)Random.NextDouble() * maxValue;
    }

    public static class CollectionExtensions
    {
        public static T GetRandomElement<T>(this IReadOnlyList<T> list) => list.Count == 0 ? default : list[MBRandom.RandomInt(list.Count)];
    }
}

namespace TaleWorlds.Library
{
    public struct Color
    {
        public Color(float red, float green, float blue, float alpha = 1f) { Red = red; Green = green; Blue = blue; Alpha = alpha; }
        public float Red { get; }
        public float Green { get; }
        public float Blue { get; }
        public float Alpha { get; }
    }

    public static class Colors
    {
        public static Color Red { get; } = new Color(1f, 0f, 0f);
    }

    public static class MathF
    {
        public static float Clamp(float value, float minValue, float maxValue) => Math.Max(minValue, Math.Min(maxValue, value));
    }

    public static class ListExtensions
    {
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = TaleWorlds.Core.MBRandom.RandomInt(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}

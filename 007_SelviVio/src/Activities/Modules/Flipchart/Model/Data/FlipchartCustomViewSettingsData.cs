/*
 * Firestore-mapped flipchart settings: card initial positions, card text ids, colours and a
 * question key, kept as parallel lists by card index. Colours are stored as strings and read or
 * written as Color through CardsColorsParsed.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Firestore;
using SelviVio.Activities.Modules.Flipchart.Components;
using UnityEngine;

namespace SelviVio.Activities.Modules.Flipchart.Model.Data {
    [FirestoreData]
    public class FlipchartCustomViewSettingsData : FlipchartBaseSettingsData {
        [FirestoreProperty]
        public List<FlipchartCard.Position> InitialPositions { get; set; }

        [FirestoreProperty]
        public List<string> CardsLocalizationIds { get; set; }

        [FirestoreProperty]
        public List<string> CardsColors { get; set; }
        /// <summary>
        /// This property has no FirestoreProperty attribute, so only the CardsColors strings are
        /// stored.
        /// </summary>
        public List<Color> CardsColorsParsed {
            get {
                return CardsColors?.Select(c => {
                    try {
                        // Expects "r;g;b;a", for example "1;0.5;0;1" gives Color(1, 0.5, 0, 1).
                        // Any entry that fails to parse or has fewer than four parts becomes
                        // white.
                        float[] colorComponents = c.Split(';').Select(p => float.Parse(p)).ToArray();
                        return new Color(colorComponents[0], colorComponents[1], colorComponents[2], colorComponents[3]);
                    } catch {
                        return Color.white;
                    }
                }).ToList();
            }
            set => CardsColors = value?.Select(c => $"{c.r};{c.g};{c.b};{c.a}").ToList();
        }

        [FirestoreProperty]
        public string CustomQuestionLocalizationKey { get; set; } = string.Empty;
    }
}

/*
 * Firestore-mapped chromakey settings carried inside a video stream record. UseChromakey selects
 * the chromakey material, and the three offsets move screens along their own axes. The remaining
 * values are written into matching properties of the chromakey material.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data;

namespace SelviVio.App.Modules.World.Model.Data
{
    [FirestoreData]
    public class ChromakeyShaderData : SerializedData
    {
        [FirestoreProperty]
        public bool UseChromakey { get; set; }

        [FirestoreProperty]
        public float ColorRed { get; set; }

        [FirestoreProperty]
        public float ColorGreen { get; set; }

        [FirestoreProperty]
        public float ColorBlue { get; set; }

        [FirestoreProperty]
        public float ColorAlpha { get; set; }

        /// <summary>
        /// Offsets X, Y and Z are applied along the screen's right, up and forward axes, measured
        /// from its saved start position.
        /// </summary>
        [FirestoreProperty]
        public float OffsetX { get; set; }

        [FirestoreProperty]
        public float OffsetY { get; set; }


        [FirestoreProperty]
        public float OffsetZ { get; set; }

        [FirestoreProperty]
        public float MaxDeviationHue { get; set; }

        [FirestoreProperty]
        public float MaxDeviationSaturation { get; set; }

        [FirestoreProperty]
        public float MaxDeviationValue { get; set; }

        [FirestoreProperty]
        public float DistanceFactorOffset { get; set; }

        [FirestoreProperty]
        public float DistanceFactorScale { get; set; }

        /// <summary>
        /// Written to the material with SetInt, unlike the float values.
        /// </summary>
        [FirestoreProperty]
        public int DistanceFactorTransition { get; set; }

        [FirestoreProperty]
        public float FrameLeftOffset { get; set; }

        [FirestoreProperty]
        public float FrameRightOffset { get; set; }

        [FirestoreProperty]
        public float FrameBottomOffset { get; set; }

        [FirestoreProperty]
        public float FrameTopOffset { get; set; }
    }
}

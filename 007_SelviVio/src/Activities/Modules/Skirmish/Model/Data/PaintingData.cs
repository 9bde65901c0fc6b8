using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Activities.Modules.Skirmish.Model.Data {

    /// <summary>
    /// Paint state of one avatar, made by PaintingUtil.InitFor: the avatar's own copies of its
    /// materials with what their simple detail layer held before painting, and one paint texture
    /// per stage.
    /// </summary>
    public class PaintingData {
        public readonly List<MaterialOrigin> Origins = new List<MaterialOrigin>();
        public readonly List<Texture2D> StageTextures = new List<Texture2D>();

        public class MaterialOrigin {
            public Material Material;
            public float UseSimpleDetail;
            public bool IsKeywordEnabled;
            public Texture SimpleDetailMap;
        }
    }

}

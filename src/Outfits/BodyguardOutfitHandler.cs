/*
 * Sets and reads the clothing of a ped across twelve component slots using the game's
 * component-variation natives. ApplyOutfit writes a drawable and a texture for each slot from two
 * parallel arrays. ReadOutfit captures the current values back into new arrays of the same shape.
 * The menu code uses this pair to preview and save an outfit.
 */
using GTA;
using GTA.Native;

namespace BodyguardMod.Outfits
{
    public static class BodyguardOutfitHandler
    {
        /// <summary>
        /// Both loops below run exactly this many times, covering enum values 0 through 11. The
        /// outfit menu also builds one drawable row and one texture row for each index.
        /// </summary>
        public const int ComponentCount = 12;

        // GTA V ped component indices
        private enum Component
        {
            Face = 0,
            Mask = 1,
            Hair = 2,
            Torso = 3,
            Legs = 4,
            Bags = 5,
            Shoes = 6,
            Accessories = 7,
            Undershirt = 8,
            BodyArmor = 9,
            Decals = 10,
            Tops = 11
        }

        public static void ApplyOutfit(Ped bodyguard, int[] drawables, int[] textures)
        {
            if (bodyguard == null || !bodyguard.Exists())
            {
                return;
            }

            for (int i = 0; i < ComponentCount; i++)
            {
                // A null or short array gives 0 for each missing slot. For example, drawables of
                // length 3 set slots 3 through 11 to drawable 0 rather than leaving them alone.
                int drawable = (drawables != null && i < drawables.Length) ? drawables[i] : 0;
                int texture = (textures != null && i < textures.Length) ? textures[i] : 0;

                SetComponent(bodyguard, (Component)i, drawable, texture);
            }
        }

        private static void SetComponent(Ped ped, Component component, int drawableId, int textureId)
        {
            // The trailing 0 is the palette argument, passed the same for every component.
            Function.Call(Hash.SET_PED_COMPONENT_VARIATION,
                ped,
                (int)component,
                drawableId,
                textureId,
                0);
        }

        public static void ReadOutfit(Ped bodyguard, out int[] drawables, out int[] textures)
        {
            // The arrays are allocated before the ped check, so callers always get twelve-element
            // arrays, all zeros when the ped is null or gone.
            drawables = new int[ComponentCount];
            textures = new int[ComponentCount];

            if (bodyguard == null || !bodyguard.Exists())
            {
                return;
            }

            for (int i = 0; i < ComponentCount; i++)
            {
                drawables[i] = GetDrawableVariation(bodyguard, i);
                textures[i] = GetTextureVariation(bodyguard, i);
            }
        }

        private static int GetDrawableVariation(Ped ped, int component)
        {
            return Function.Call<int>(Hash.GET_PED_DRAWABLE_VARIATION, ped, component);
        }

        private static int GetTextureVariation(Ped ped, int component)
        {
            return Function.Call<int>(Hash.GET_PED_TEXTURE_VARIATION, ped, component);
        }
    }
}

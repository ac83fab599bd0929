/*
 * Resolves product icons for the UI and turns numeric category codes into a ProductCategory.
 * Templates are looked up through the IProductManager service. An icon is the animation repository
 * image named with the prefix plus the template's GameObjectType, and each loaded frame is kept in
 * a static cache so each type is fetched from the repository once.
 */
using GalsaNia.Core.Service;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public static class ProductUtils
    {
        private static AnimationRepository animationRepository;
        private static SetAnimationFrame _loadingFrame;
        private static string PRODUCT_ICON_PATH_AND_PREFIX = "product_";
        /// <summary>
        /// Keyed by GameObjectType, never cleared, and shared by every caller in the process.
        /// </summary>
        private static Dictionary<string, SetAnimationFrame> _frames = new Dictionary<string, SetAnimationFrame>();

        public static string GetProductSpriteName(int productId)
        {
            IProductTemplate product = ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(productId);
            return PRODUCT_ICON_PATH_AND_PREFIX + product.GameObjectType;
        }

        public static Sprite GetProductImageSprite(IProductTemplate product)
        {
            return GetProductAnimationFrame(product).Sprite;
        }

        public static Sprite GetProductImageSprite(int productId)
        {
            // The id must match a loaded template, because the template is dereferenced for its
            // GameObjectType.
            return GetProductAnimationFrame(ServiceLocator.Instance.GetService<IProductManager>().GetTemplate(productId)).Sprite;
        }

        public static SetAnimationFrame GetProductAnimationFrame(IProductTemplate product){
            // The repository is resolved on first use, so it must be registered before any icon is
            // requested.
            if (animationRepository == null) {
                animationRepository = ServiceLocator.Instance.GetService<AnimationRepository>();
            }
            SetAnimationFrame frame;
            if (_frames.TryGetValue (product.GameObjectType, out frame)) {
                return frame;
            }

            frame = animationRepository.GetImage(PRODUCT_ICON_PATH_AND_PREFIX + product.GameObjectType);
            _frames.Add (product.GameObjectType, frame);
            return frame;
        }

        public static ProductCategory ConvertToCategory(string toConvertString)
        {
            int toConvert;

            if (!int.TryParse(toConvertString, out toConvert))
            {
                throw new InvalidCastException("Input '" + toConvertString + "' could not be converted to a ProductCategory!");
            }

            return ConvertToCategory(toConvert);
        }

        /// <summary>
        /// Checks every enum value against the input bits and keeps the last overlapping one in
        /// Enum.GetValues order, which is sorted by underlying value. No overlap, including an
        /// input of 0, returns All.
        /// </summary>
        public static ProductCategory ConvertToCategory(int toConvert)
        {
            Array enumerations = Enum.GetValues(typeof(ProductCategory));
            ProductCategory category = ProductCategory.All;

            foreach (ProductCategory cat in enumerations)
            {
                if ((((int)cat) & toConvert) > 0)
                {
                    category = cat;
                }
            }

            return category;
        }
    }
}

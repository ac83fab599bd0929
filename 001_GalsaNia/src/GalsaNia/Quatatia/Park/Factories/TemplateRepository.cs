/*
 * Keeps the templates of one kind in a list and finds them by id, card id or game object type.
 * Each lookup is a linear scan that returns the first match or null. The list is null until
 * SetTemplates first runs. SetTemplates replaces a missing or empty list and merges into a filled
 * one; ClearTemplates empties it, so the next SetTemplates replaces it again.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Quatatia.Park.Factories
{
    public class TemplateRepository<TTemplate> where TTemplate : VOParkObjectTemplate
    {
        /// <summary>
        /// contains base data for all objects of this type
        /// </summary>
        protected List<TTemplate> templates;

        public TemplateRepository()
        {
        }

        public TTemplate GetTemplate(int id)
        {
            foreach (TTemplate template in templates)
            {
                if (template.id == id)
                {
                    return template;
                }
            }

            return null;
        }

        public IEnumerable<TTemplate> GetTemplates()
        {
            return templates;
        }

        public TTemplate GetTemplate(string name)
        {
            return templates.FirstOrDefault(each => each.game_object_type == name);
        }

        public TTemplate GetTemplateByCardID(int cardID)
        {
            foreach (TTemplate template in templates)
            {
                if (template.card_id == cardID)
                {
                    return template;
                }
            }

            return null;
        }

        public TTemplate GetTemplateByType(string gameObjectType)
        {
            foreach (TTemplate template in templates)
            {
                if (template.game_object_type.Equals(gameObjectType))
                {
                    return template;
                }
            }

            return null;
        }

        internal void SetTemplates(IEnumerable<TTemplate> newTemplates)
        {
            // A list emptied by ClearTemplates has Count 0, so it is replaced here rather than
            // merged.
            if (templates != null && templates.Count > 0)
            {
                UpdateOrExtendTemplates(templates, newTemplates);
            }
            else
            {
                templates = newTemplates.ToList();
            }
        }

        internal void ClearTemplates()
        {
            if (templates != null)
            {
                templates.Clear();
            }
        }

        private void UpdateOrExtendTemplates(List<TTemplate> oldTemplates, IEnumerable<TTemplate> newTemplates)
        {
            List<TTemplate> updatedTemplates = new List<TTemplate>();

            foreach (TTemplate template in oldTemplates)
            {
                TTemplate newTemplate = newTemplates.FirstOrDefault(t => t.id == template.id);
                if (newTemplate != null)
                {
                    // The existing object stays in the list and gets the matching new template's
                    // properties, so objects already handed out keep their identity.
                    Reflection.CopyProperties(newTemplate, template);
                    updatedTemplates.Add(template);
                }
            }

            // remove deleted
            oldTemplates.RemoveAll(t => newTemplates.FirstOrDefault(u => u.id == t.id) == null);

            // simply append new ones
            IEnumerable<TTemplate> addtemplates = Enumerable.Where(newTemplates, t => updatedTemplates.FirstOrDefault(u => u.id == t.id) == null);

            // Example: old ids 1,2 and new ids 2,3. Id 2 is updated in place, 1 is removed, and 3
            // is appended, leaving 2,3.
            oldTemplates.AddRange(addtemplates);
        }
    }
}

/*
 * Loads a template through TemplateHelper and renders it with RazorEngine, typed by the model when
 * one is given.
 */
using RazorEngine;

namespace System
{
    public class RazorTemplateHelper
    {
        public static string Transform<T>(string templateName, T model)
        {
            return Transform<T>("Templates",templateName,model);

        }
        public static string Transform<T>(string templatePath,string templateName, T model)
        {
            string templateContent = TemplateHelper.GetTemplate(templatePath, templateName);

            if (model == null)
            {
                // The name handed to RazorEngine joins path and name with no separator, so
                // "Templates" and "Mail" give "TemplatesMail". A null model renders untyped.
                return RazorEngine.Razor.Parse(templateContent, templatePath + templateName);
            }

            return RazorEngine.Razor.Parse<T>(templateContent, model, templatePath+templateName);

        }
    }

}

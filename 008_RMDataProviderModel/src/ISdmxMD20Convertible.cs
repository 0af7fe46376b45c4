/*
 * Declares a contract for converting an object to and from SdmxMD20 text, with a nested Component
 * enum that names SDMX structural artifact kinds such as codelists, key families and structure
 * maps.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RMDataProvider.Model
{
    interface ISdmxMD20Convertible
    {

        /// <summary>
        /// Members take their numbers from their order, starting at Agency = 0, so inserting a
        /// member renumbers every member after it.
        /// </summary>
        public enum Component
        {
            Agency,
            ConceptScheme,
            Concept,
            Codelist,
            Code,
            KeyFamily,
            Component,
            KeyDescriptor,
            MeasureDescriptor,
            AttributeDescriptor,
            GroupKeyDescriptor,
            Dimension,
            Measure,
            Attribute,
            CategoryScheme,
            ReportingTaxonomy,
            Category,
            OrganisationScheme,
            DataProvider,
            MetadataStructure,
            FullTargetIdentifier,
            PartialTargetIdentifier,
            MetadataAttribute,
            DataFlow,
            ProvisionAgreement,
            MetadataFlow,
            ContentConstraint,
            AttachmentConstraint,
            DataSet,
            XSDataSet,
            MetadataSet,
            HierarchicalCodelist,
            Hierarchy,
            StructureSet,
            StructureMap,
            ComponentMap,
            CodelistMap,
            CodeMap,
            CategorySchemeMap,
            CategoryMap,
            OrganisationSchemeMap,
            OrganisationRoleMap,
            ConceptSchemeMap,
            ConceptMap,
            Process,
            ProcessStep
        }

        /// <summary>
        /// Appends the object's text to the given StringBuilder. conversionWord is optional and
        /// defaults to null, and each implementation decides how to use it.
        /// </summary>
        void WriteToSdmxMD20(StringBuilder writer, Dictionary<String, String> conversionWord = null);
        String ToSdmxMD20(Dictionary<String, String> conversionWord = null);
        void FromSdmxMD20(String sdmxMD20);
    }
}

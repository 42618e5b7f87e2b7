/*
 * Models annotation data exchanged as JSON. PDFTronData is one annotation, PDFTronAnnotations
 * wraps a list of them under "annotations", and PDFTronUserConfig carries one user configuration
 * string. LoginId and IsDirty are marked JsonIgnore, so they stay local and never appear in JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace model.com.magic.model
{
    public class PDFTronData
    {
        [JsonProperty("annotationId")]
        public string AnnotationId { get; set; }

        [JsonProperty("annotationType")]
        public string AnnotationType { get; set; }

        [JsonProperty("documentSource")]
        public string DocumentSource { get; set; }

        [JsonProperty("pageNumber")]
        public string PageNumber { get; set; }

        [JsonProperty("pdftronAnnotation")]
        public string PdftronAnnotation { get; set; }

        [JsonProperty("productId")]
        public string ProductId { get; set; }

        [JsonProperty("courseId")]
        public string CourseId { get; set; }

        [JsonProperty("courseArtifactId")]
        public string CourseArtifactId { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("createdAt")]
        public string CreatedAt { get; set; }

        [JsonProperty("modifiedAt")]
        public string ModifiedAt { get; set; }

        [JsonIgnore]
        public string LoginId { get; set; }

        [JsonIgnore]
        public string IsDirty { get; set; }

        /// <summary>
        /// Newtonsoft.Json finds ShouldSerialize methods by naming convention. productId is written
        /// only when DocumentSource is "product", and courseId and courseArtifactId only when it is
        /// "course". A null DocumentSource throws here during serialization.
        /// </summary>
        public bool ShouldSerializeProductId()
        {
            return DocumentSource.Equals("product");
        }

        public bool ShouldSerializeCourseId()
        {
            return DocumentSource.Equals("course");
        }

        public bool ShouldSerializeCourseArtifactId()
        {
            return DocumentSource.Equals("course");
        }
    }

    public class PDFTronAnnotations
    {
        [JsonProperty("annotations")]
        public List<PDFTronData> annotationsList { get; set; } = new List<PDFTronData>();
    }

    public class PDFTronUserConfig
    {
        [JsonProperty("userConfiguration")]
        public string UserConfiguration { get; set; }
    }
}

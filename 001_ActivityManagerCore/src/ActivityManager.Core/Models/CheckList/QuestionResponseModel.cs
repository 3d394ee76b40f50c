/*
 * Carries a question's id, number and name with its dynamic field data as a plain List, without
 * the validation wrappers or display flags of the other question models.
 */
using System.Collections.Generic;
using ActivityManager.Core.Models.DynamicFields;
using AnyForms.Data.Models.V3;
using DynamicFieldModel = ActivityManager.Core.Models.DynamicFields.DynamicFieldModel;

namespace ActivityManager.Core.Models.CheckList
{ 
    public class QuestionResponseModel : BaseModel
    {
        public int QuestionId { get; set; }

        public string Number { get; set; }
        public string Name { get; set; }

        public List<DynamicFieldModel> Data { get; set; }

    }

}

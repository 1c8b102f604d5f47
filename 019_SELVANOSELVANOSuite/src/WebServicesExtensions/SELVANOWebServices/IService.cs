namespace SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.selvano.example/ns/", ConfigurationName="SELVANOWebServices.IService")]
    public interface IService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/QueryObjectsAsXml", ReplyAction="http://www.selvano.example/ns/IService/QueryObjectsAsXmlResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/QueryObjectsAsXmlSelvanoExceptionFault", Name="SelvanoException")]
        string QueryObjectsAsXml(string sessionId, string query, string criteria, string sortBy, string attributes, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/QueryObjectsAsXml", ReplyAction="http://www.selvano.example/ns/IService/QueryObjectsAsXmlResponse")]
        System.Threading.Tasks.Task<string> QueryObjectsAsXmlAsync(string sessionId, string query, string criteria, string sortBy, string attributes, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/QueryObjects", ReplyAction="http://www.selvano.example/ns/IService/QueryObjectsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/QueryObjectsSelvanoExceptionFault", Name="SelvanoException")]
        ResultSet QueryObjects(string sessionId, string query, string criteria, string sortBy, string attributes, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/QueryObjects", ReplyAction="http://www.selvano.example/ns/IService/QueryObjectsResponse")]
        System.Threading.Tasks.Task<ResultSet> QueryObjectsAsync(string sessionId, string query, string criteria, string sortBy, string attributes, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/QueryObjectIds", ReplyAction="http://www.selvano.example/ns/IService/QueryObjectIdsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/QueryObjectIdsSelvanoExceptionFault", Name="SelvanoException")]
        string[] QueryObjectIds(string sessionId, string query, string criteria, string sortBy, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/QueryObjectIds", ReplyAction="http://www.selvano.example/ns/IService/QueryObjectIdsResponse")]
        System.Threading.Tasks.Task<string[]> QueryObjectIdsAsync(string sessionId, string query, string criteria, string sortBy, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetAttributeAsString", ReplyAction="http://www.selvano.example/ns/IService/GetAttributeAsStringResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/GetAttributeAsStringSelvanoExceptionFault", Name="SelvanoException")]
        string GetAttributeAsString(string sessionId, string objectId, string attribute, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetAttributeAsString", ReplyAction="http://www.selvano.example/ns/IService/GetAttributeAsStringResponse")]
        System.Threading.Tasks.Task<string> GetAttributeAsStringAsync(string sessionId, string objectId, string attribute, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PerformObjectOperation", ReplyAction="http://www.selvano.example/ns/IService/PerformObjectOperationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/PerformObjectOperationSelvanoExceptionFault", Name="SelvanoException")]
        string PerformObjectOperation(string sessionId, string objectId, string operation, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PerformObjectOperation", ReplyAction="http://www.selvano.example/ns/IService/PerformObjectOperationResponse")]
        System.Threading.Tasks.Task<string> PerformObjectOperationAsync(string sessionId, string objectId, string operation, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetAttributesAsStringDictionary", ReplyAction="http://www.selvano.example/ns/IService/GetAttributesAsStringDictionaryResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/GetAttributesAsStringDictionarySelvanoExceptionFault" +
            "", Name="SelvanoException")]
        System.Collections.Generic.KeyValuePair<string, string>[] GetAttributesAsStringDictionary(string sessionId, string objectId, string attributes, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetAttributesAsStringDictionary", ReplyAction="http://www.selvano.example/ns/IService/GetAttributesAsStringDictionaryResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.KeyValuePair<string, string>[]> GetAttributesAsStringDictionaryAsync(string sessionId, string objectId, string attributes, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetPortalUrl", ReplyAction="http://www.selvano.example/ns/IService/GetPortalUrlResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/GetPortalUrlSelvanoExceptionFault", Name="SelvanoException")]
        string GetPortalUrl(string sessionId, string objectId, string viewName, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetPortalUrl", ReplyAction="http://www.selvano.example/ns/IService/GetPortalUrlResponse")]
        System.Threading.Tasks.Task<string> GetPortalUrlAsync(string sessionId, string objectId, string viewName, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/CreateObject", ReplyAction="http://www.selvano.example/ns/IService/CreateObjectResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/CreateObjectSelvanoExceptionFault", Name="SelvanoException")]
        string CreateObject(string sessionId, string namespaceId, string objectTypeName, string name, string parentIds, string[][] attributes, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/CreateObject", ReplyAction="http://www.selvano.example/ns/IService/CreateObjectResponse")]
        System.Threading.Tasks.Task<string> CreateObjectAsync(string sessionId, string namespaceId, string objectTypeName, string name, string parentIds, string[][] attributes, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/CreateCopy", ReplyAction="http://www.selvano.example/ns/IService/CreateCopyResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/CreateCopySelvanoExceptionFault", Name="SelvanoException")]
        string CreateCopy(string sessionId, string objectIds, string parentIds, string[][] attributes, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/CreateCopy", ReplyAction="http://www.selvano.example/ns/IService/CreateCopyResponse")]
        System.Threading.Tasks.Task<string> CreateCopyAsync(string sessionId, string objectIds, string parentIds, string[][] attributes, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/CreateWorkflowTicket", ReplyAction="http://www.selvano.example/ns/IService/CreateWorkflowTicketResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/CreateWorkflowTicketSelvanoExceptionFault", Name="SelvanoException")]
        string CreateWorkflowTicket(string sessionId, string targetId, string workflowId, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/CreateWorkflowTicket", ReplyAction="http://www.selvano.example/ns/IService/CreateWorkflowTicketResponse")]
        System.Threading.Tasks.Task<string> CreateWorkflowTicketAsync(string sessionId, string targetId, string workflowId, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/DeleteObject", ReplyAction="http://www.selvano.example/ns/IService/DeleteObjectResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/DeleteObjectSelvanoExceptionFault", Name="SelvanoException")]
        void DeleteObject(string sessionId, string objectIds, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/DeleteObject", ReplyAction="http://www.selvano.example/ns/IService/DeleteObjectResponse")]
        System.Threading.Tasks.Task DeleteObjectAsync(string sessionId, string objectIds, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/AddReference", ReplyAction="http://www.selvano.example/ns/IService/AddReferenceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/AddReferenceSelvanoExceptionFault", Name="SelvanoException")]
        void AddReference(string sessionId, string objectIds, string referenceAttribute, string targetObjectIds, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/AddReference", ReplyAction="http://www.selvano.example/ns/IService/AddReferenceResponse")]
        System.Threading.Tasks.Task AddReferenceAsync(string sessionId, string objectIds, string referenceAttribute, string targetObjectIds, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/RemoveReference", ReplyAction="http://www.selvano.example/ns/IService/RemoveReferenceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/RemoveReferenceSelvanoExceptionFault", Name="SelvanoException")]
        void RemoveReference(string sessionId, string objectIds, string referenceAttribute, string targetObjectIds, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/RemoveReference", ReplyAction="http://www.selvano.example/ns/IService/RemoveReferenceResponse")]
        System.Threading.Tasks.Task RemoveReferenceAsync(string sessionId, string objectIds, string referenceAttribute, string targetObjectIds, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetAttribute", ReplyAction="http://www.selvano.example/ns/IService/SetAttributeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/SetAttributeSelvanoExceptionFault", Name="SelvanoException")]
        void SetAttribute(string sessionId, string objectIds, string attribute, string value, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetAttribute", ReplyAction="http://www.selvano.example/ns/IService/SetAttributeResponse")]
        System.Threading.Tasks.Task SetAttributeAsync(string sessionId, string objectIds, string attribute, string value, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetAttributes", ReplyAction="http://www.selvano.example/ns/IService/SetAttributesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/SetAttributesSelvanoExceptionFault", Name="SelvanoException")]
        void SetAttributes(string sessionId, string objectIds, string[][] attributes, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetAttributes", ReplyAction="http://www.selvano.example/ns/IService/SetAttributesResponse")]
        System.Threading.Tasks.Task SetAttributesAsync(string sessionId, string objectIds, string[][] attributes, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetSCMeasureValuesForModel", ReplyAction="http://www.selvano.example/ns/IService/SetSCMeasureValuesForModelResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/SetSCMeasureValuesForModelSelvanoExceptionFault", Name="SelvanoException")]
        void SetSCMeasureValuesForModel(string sessionId, string model, string[][] values, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetSCMeasureValuesForModel", ReplyAction="http://www.selvano.example/ns/IService/SetSCMeasureValuesForModelResponse")]
        System.Threading.Tasks.Task SetSCMeasureValuesForModelAsync(string sessionId, string model, string[][] values, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetSCMeasureValuesForMeasure", ReplyAction="http://www.selvano.example/ns/IService/SetSCMeasureValuesForMeasureResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/SetSCMeasureValuesForMeasureSelvanoExceptionFault", Name="SelvanoException")]
        void SetSCMeasureValuesForMeasure(string sessionId, string measureId, string[][] values, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetSCMeasureValuesForMeasure", ReplyAction="http://www.selvano.example/ns/IService/SetSCMeasureValuesForMeasureResponse")]
        System.Threading.Tasks.Task SetSCMeasureValuesForMeasureAsync(string sessionId, string measureId, string[][] values, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetAccessLevel", ReplyAction="http://www.selvano.example/ns/IService/SetAccessLevelResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/SetAccessLevelSelvanoExceptionFault", Name="SelvanoException")]
        void SetAccessLevel(string sessionId, string objectIds, string userIds, AccessLevel accessLevel, bool removeAccess, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetAccessLevel", ReplyAction="http://www.selvano.example/ns/IService/SetAccessLevelResponse")]
        System.Threading.Tasks.Task SetAccessLevelAsync(string sessionId, string objectIds, string userIds, AccessLevel accessLevel, bool removeAccess, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetBinaryData", ReplyAction="http://www.selvano.example/ns/IService/SetBinaryDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/SetBinaryDataSelvanoExceptionFault", Name="SelvanoException")]
        void SetBinaryData(string sessionId, string objectIds, string attribute, BinaryData value, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetBinaryData", ReplyAction="http://www.selvano.example/ns/IService/SetBinaryDataResponse")]
        System.Threading.Tasks.Task SetBinaryDataAsync(string sessionId, string objectIds, string attribute, BinaryData value, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetBinaryDataAsStream", ReplyAction="http://www.selvano.example/ns/IService/SetBinaryDataAsStreamResponse")]
        string SetBinaryDataAsStream(System.IO.Stream stream);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/SetBinaryDataAsStream", ReplyAction="http://www.selvano.example/ns/IService/SetBinaryDataAsStreamResponse")]
        System.Threading.Tasks.Task<string> SetBinaryDataAsStreamAsync(System.IO.Stream stream);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetBinaryData", ReplyAction="http://www.selvano.example/ns/IService/GetBinaryDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/GetBinaryDataSelvanoExceptionFault", Name="SelvanoException")]
        BinaryData GetBinaryData(string sessionId, string objectId, string attribute, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetBinaryData", ReplyAction="http://www.selvano.example/ns/IService/GetBinaryDataResponse")]
        System.Threading.Tasks.Task<BinaryData> GetBinaryDataAsync(string sessionId, string objectId, string attribute, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetBinaryDataAsStream", ReplyAction="http://www.selvano.example/ns/IService/GetBinaryDataAsStreamResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/GetBinaryDataAsStreamSelvanoExceptionFault", Name="SelvanoException")]
        System.IO.Stream GetBinaryDataAsStream(string sessionId, string objectId, string attribute, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetBinaryDataAsStream", ReplyAction="http://www.selvano.example/ns/IService/GetBinaryDataAsStreamResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> GetBinaryDataAsStreamAsync(string sessionId, string objectId, string attribute, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetGraph", ReplyAction="http://www.selvano.example/ns/IService/GetGraphResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/GetGraphSelvanoExceptionFault", Name="SelvanoException")]
        BinaryData GetGraph(string sessionId, string objectId, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetGraph", ReplyAction="http://www.selvano.example/ns/IService/GetGraphResponse")]
        System.Threading.Tasks.Task<BinaryData> GetGraphAsync(string sessionId, string objectId, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetGraphAsStream", ReplyAction="http://www.selvano.example/ns/IService/GetGraphAsStreamResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/GetGraphAsStreamSelvanoExceptionFault", Name="SelvanoException")]
        System.IO.Stream GetGraphAsStream(string sessionId, string objectId, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetGraphAsStream", ReplyAction="http://www.selvano.example/ns/IService/GetGraphAsStreamResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> GetGraphAsStreamAsync(string sessionId, string objectId, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointGetObjectIds", ReplyAction="http://www.selvano.example/ns/IService/PowerPointGetObjectIdsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/PowerPointGetObjectIdsSelvanoExceptionFault", Name="SelvanoException")]
        string[] PowerPointGetObjectIds(string sessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointGetObjectIds", ReplyAction="http://www.selvano.example/ns/IService/PowerPointGetObjectIdsResponse")]
        System.Threading.Tasks.Task<string[]> PowerPointGetObjectIdsAsync(string sessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointAddSlides", ReplyAction="http://www.selvano.example/ns/IService/PowerPointAddSlidesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/PowerPointAddSlidesSelvanoExceptionFault", Name="SelvanoException")]
        void PowerPointAddSlides(string sessionId, string slideshowId, string templateId, string[] objects, string[] types, string[] options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointAddSlides", ReplyAction="http://www.selvano.example/ns/IService/PowerPointAddSlidesResponse")]
        System.Threading.Tasks.Task PowerPointAddSlidesAsync(string sessionId, string slideshowId, string templateId, string[] objects, string[] types, string[] options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointGetSlideshowAsStream", ReplyAction="http://www.selvano.example/ns/IService/PowerPointGetSlideshowAsStreamResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/PowerPointGetSlideshowAsStreamSelvanoExceptionFault", Name="SelvanoException")]
        System.IO.Stream PowerPointGetSlideshowAsStream(string sessionId, string slideshowId, string cultureInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointGetSlideshowAsStream", ReplyAction="http://www.selvano.example/ns/IService/PowerPointGetSlideshowAsStreamResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> PowerPointGetSlideshowAsStreamAsync(string sessionId, string slideshowId, string cultureInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointIsBinaryValidFile", ReplyAction="http://www.selvano.example/ns/IService/PowerPointIsBinaryValidFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/PowerPointIsBinaryValidFileSelvanoExceptionFault", Name="SelvanoException")]
        bool PowerPointIsBinaryValidFile(string sessionId, string slideshowId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointIsBinaryValidFile", ReplyAction="http://www.selvano.example/ns/IService/PowerPointIsBinaryValidFileResponse")]
        System.Threading.Tasks.Task<bool> PowerPointIsBinaryValidFileAsync(string sessionId, string slideshowId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointGetSlideAmount", ReplyAction="http://www.selvano.example/ns/IService/PowerPointGetSlideAmountResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/PowerPointGetSlideAmountSelvanoExceptionFault", Name="SelvanoException")]
        int PowerPointGetSlideAmount(string sessionId, string slideshowId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointGetSlideAmount", ReplyAction="http://www.selvano.example/ns/IService/PowerPointGetSlideAmountResponse")]
        System.Threading.Tasks.Task<int> PowerPointGetSlideAmountAsync(string sessionId, string slideshowId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointGetPreviewImageAsStream", ReplyAction="http://www.selvano.example/ns/IService/PowerPointGetPreviewImageAsStreamResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/PowerPointGetPreviewImageAsStreamSelvanoExceptionFault", Name="SelvanoException")]
        System.IO.Stream PowerPointGetPreviewImageAsStream(string sessionId, string slideshowId, int slideIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointGetPreviewImageAsStream", ReplyAction="http://www.selvano.example/ns/IService/PowerPointGetPreviewImageAsStreamResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> PowerPointGetPreviewImageAsStreamAsync(string sessionId, string slideshowId, int slideIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointEmptySlideshow", ReplyAction="http://www.selvano.example/ns/IService/PowerPointEmptySlideshowResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/PowerPointEmptySlideshowSelvanoExceptionFault", Name="SelvanoException")]
        void PowerPointEmptySlideshow(string sessionId, string slideshowId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointEmptySlideshow", ReplyAction="http://www.selvano.example/ns/IService/PowerPointEmptySlideshowResponse")]
        System.Threading.Tasks.Task PowerPointEmptySlideshowAsync(string sessionId, string slideshowId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointRemoveSlides", ReplyAction="http://www.selvano.example/ns/IService/PowerPointRemoveSlidesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/PowerPointRemoveSlidesSelvanoExceptionFault", Name="SelvanoException")]
        void PowerPointRemoveSlides(string sessionId, string slideshowId, int[] slideList);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointRemoveSlides", ReplyAction="http://www.selvano.example/ns/IService/PowerPointRemoveSlidesResponse")]
        System.Threading.Tasks.Task PowerPointRemoveSlidesAsync(string sessionId, string slideshowId, int[] slideList);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointMoveSlides", ReplyAction="http://www.selvano.example/ns/IService/PowerPointMoveSlidesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/PowerPointMoveSlidesSelvanoExceptionFault", Name="SelvanoException")]
        void PowerPointMoveSlides(string sessionId, string slideshowId, int[] slideList, int targetIdx);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointMoveSlides", ReplyAction="http://www.selvano.example/ns/IService/PowerPointMoveSlidesResponse")]
        System.Threading.Tasks.Task PowerPointMoveSlidesAsync(string sessionId, string slideshowId, int[] slideList, int targetIdx);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointAppendSlideshows", ReplyAction="http://www.selvano.example/ns/IService/PowerPointAppendSlideshowsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/PowerPointAppendSlideshowsSelvanoExceptionFault", Name="SelvanoException")]
        void PowerPointAppendSlideshows(string sessionId, string toSlideshowId, string fromSlideshowId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/PowerPointAppendSlideshows", ReplyAction="http://www.selvano.example/ns/IService/PowerPointAppendSlideshowsResponse")]
        System.Threading.Tasks.Task PowerPointAppendSlideshowsAsync(string sessionId, string toSlideshowId, string fromSlideshowId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GenerateWordReport", ReplyAction="http://www.selvano.example/ns/IService/GenerateWordReportResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/GenerateWordReportSelvanoExceptionFault", Name="SelvanoException")]
        void GenerateWordReport(string sessionId, string templateId, int reportingFileType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GenerateWordReport", ReplyAction="http://www.selvano.example/ns/IService/GenerateWordReportResponse")]
        System.Threading.Tasks.Task GenerateWordReportAsync(string sessionId, string templateId, int reportingFileType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/Authenticate", ReplyAction="http://www.selvano.example/ns/IService/AuthenticateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/AuthenticateSelvanoExceptionFault", Name="SelvanoException")]
        string Authenticate(string logOnName, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/Authenticate", ReplyAction="http://www.selvano.example/ns/IService/AuthenticateResponse")]
        System.Threading.Tasks.Task<string> AuthenticateAsync(string logOnName, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/AuthenticateAndCheckLicense", ReplyAction="http://www.selvano.example/ns/IService/AuthenticateAndCheckLicenseResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/AuthenticateAndCheckLicenseSelvanoExceptionFault", Name="SelvanoException")]
        string AuthenticateAndCheckLicense(string logOnName, string password, int productBitIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/AuthenticateAndCheckLicense", ReplyAction="http://www.selvano.example/ns/IService/AuthenticateAndCheckLicenseResponse")]
        System.Threading.Tasks.Task<string> AuthenticateAndCheckLicenseAsync(string logOnName, string password, int productBitIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/CheckLicense", ReplyAction="http://www.selvano.example/ns/IService/CheckLicenseResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/CheckLicenseSelvanoExceptionFault", Name="SelvanoException")]
        bool CheckLicense(ConstantFeatureLicense productIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/CheckLicense", ReplyAction="http://www.selvano.example/ns/IService/CheckLicenseResponse")]
        System.Threading.Tasks.Task<bool> CheckLicenseAsync(ConstantFeatureLicense productIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/LocalizeText", ReplyAction="http://www.selvano.example/ns/IService/LocalizeTextResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/LocalizeTextSelvanoExceptionFault", Name="SelvanoException")]
        string LocalizeText(string sessionId, string text, string cultureInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/LocalizeText", ReplyAction="http://www.selvano.example/ns/IService/LocalizeTextResponse")]
        System.Threading.Tasks.Task<string> LocalizeTextAsync(string sessionId, string text, string cultureInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/AuthenticateSession", ReplyAction="http://www.selvano.example/ns/IService/AuthenticateSessionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/AuthenticateSessionSelvanoExceptionFault", Name="SelvanoException")]
        SessionAuthenticationResult AuthenticateSession(string sessionId, string remoteAddr);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/AuthenticateSession", ReplyAction="http://www.selvano.example/ns/IService/AuthenticateSessionResponse")]
        System.Threading.Tasks.Task<SessionAuthenticationResult> AuthenticateSessionAsync(string sessionId, string remoteAddr);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/LogOff", ReplyAction="http://www.selvano.example/ns/IService/LogOffResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/LogOffSelvanoExceptionFault", Name="SelvanoException")]
        void LogOff(string sessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/LogOff", ReplyAction="http://www.selvano.example/ns/IService/LogOffResponse")]
        System.Threading.Tasks.Task LogOffAsync(string sessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetSessionStatus", ReplyAction="http://www.selvano.example/ns/IService/GetSessionStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SelvanoException), Action="http://www.selvano.example/ns/IService/GetSessionStatusSelvanoExceptionFault", Name="SelvanoException")]
        SessionStatusResult GetSessionStatus(string sessionId, string ipAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.selvano.example/ns/IService/GetSessionStatus", ReplyAction="http://www.selvano.example/ns/IService/GetSessionStatusResponse")]
        System.Threading.Tasks.Task<SessionStatusResult> GetSessionStatusAsync(string sessionId, string ipAddress);
    }
}

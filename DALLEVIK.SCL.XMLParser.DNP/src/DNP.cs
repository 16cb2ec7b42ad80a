namespace DALLEVIK.SCL.XMLParser.DNP {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class analogInputDeadbandType : pointType {
        
        private double valueField;
        
        private byte defaultStaticVariationField;

        private bool defaultStaticVariationFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte defaultStaticVariation {
            get {
                return this.defaultStaticVariationField;
            }
            set {
                this.defaultStaticVariationField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool defaultStaticVariationSpecified {
            get {
                return this.defaultStaticVariationFieldSpecified;
            }
            set {
                this.defaultStaticVariationFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(binaryOutputControlType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(analogOutputControlType))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class outputControlPointType : pointType {
        
        private bool supportSelectOperateField;

        private bool supportSelectOperateFieldSpecified;

        private bool supportDirectOperateField;

        private bool supportDirectOperateFieldSpecified;

        private bool supportDirectOperateNoAckField;

        private bool supportDirectOperateNoAckFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool supportSelectOperate {
            get {
                return this.supportSelectOperateField;
            }
            set {
                this.supportSelectOperateField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportSelectOperateSpecified {
            get {
                return this.supportSelectOperateFieldSpecified;
            }
            set {
                this.supportSelectOperateFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool supportDirectOperate {
            get {
                return this.supportDirectOperateField;
            }
            set {
                this.supportDirectOperateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportDirectOperateSpecified {
            get {
                return this.supportDirectOperateFieldSpecified;
            }
            set {
                this.supportDirectOperateFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool supportDirectOperateNoAck {
            get {
                return this.supportDirectOperateNoAckField;
            }
            set {
                this.supportDirectOperateNoAckField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportDirectOperateNoAckSpecified {
            get {
                return this.supportDirectOperateNoAckFieldSpecified;
            }
            set {
                this.supportDirectOperateNoAckFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class analogOutputControlType : outputControlPointType {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class binaryOutputControlType : outputControlPointType {
        
        private bool supportCountField;

        private bool supportCountFieldSpecified;

        private bool supportPulseOnField;

        private bool supportPulseOnFieldSpecified;

        private bool supportPulseOffField;

        private bool supportPulseOffFieldSpecified;

        private bool supportLatchOnField;

        private bool supportLatchOnFieldSpecified;

        private bool supportLatchOffField;

        private bool supportLatchOffFieldSpecified;

        private bool supportTripCloseField;

        private bool supportTripCloseFieldSpecified;

        private bool supportRaiseLowerField;

        private bool supportRaiseLowerFieldSpecified;

        private bool supportQueueField;

        private bool supportQueueFieldSpecified;

        private bool supportClearQueueField;

        private bool supportClearQueueFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool supportCount {
            get {
                return this.supportCountField;
            }
            set {
                this.supportCountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportCountSpecified {
            get {
                return this.supportCountFieldSpecified;
            }
            set {
                this.supportCountFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool supportPulseOn {
            get {
                return this.supportPulseOnField;
            }
            set {
                this.supportPulseOnField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportPulseOnSpecified {
            get {
                return this.supportPulseOnFieldSpecified;
            }
            set {
                this.supportPulseOnFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool supportPulseOff {
            get {
                return this.supportPulseOffField;
            }
            set {
                this.supportPulseOffField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportPulseOffSpecified {
            get {
                return this.supportPulseOffFieldSpecified;
            }
            set {
                this.supportPulseOffFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool supportLatchOn {
            get {
                return this.supportLatchOnField;
            }
            set {
                this.supportLatchOnField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportLatchOnSpecified {
            get {
                return this.supportLatchOnFieldSpecified;
            }
            set {
                this.supportLatchOnFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool supportLatchOff {
            get {
                return this.supportLatchOffField;
            }
            set {
                this.supportLatchOffField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportLatchOffSpecified {
            get {
                return this.supportLatchOffFieldSpecified;
            }
            set {
                this.supportLatchOffFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool supportTripClose {
            get {
                return this.supportTripCloseField;
            }
            set {
                this.supportTripCloseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportTripCloseSpecified {
            get {
                return this.supportTripCloseFieldSpecified;
            }
            set {
                this.supportTripCloseFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool supportRaiseLower {
            get {
                return this.supportRaiseLowerField;
            }
            set {
                this.supportRaiseLowerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportRaiseLowerSpecified {
            get {
                return this.supportRaiseLowerFieldSpecified;
            }
            set {
                this.supportRaiseLowerFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool supportQueue {
            get {
                return this.supportQueueField;
            }
            set {
                this.supportQueueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportQueueSpecified {
            get {
                return this.supportQueueFieldSpecified;
            }
            set {
                this.supportQueueFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool supportClearQueue {
            get {
                return this.supportClearQueueField;
            }
            set {
                this.supportClearQueueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supportClearQueueSpecified {
            get {
                return this.supportClearQueueFieldSpecified;
            }
            set {
                this.supportClearQueueFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(authSecStatType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(virtualTerminalType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(stringDataType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(dataSetDataType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(dataSetDescrDataType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(analogInputType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(frozenCounterType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(binaryCounterType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(doubleBitInputType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(binaryInputType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(outputStatusPointType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(analogOutputStatusType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(binaryOutputStatusType))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class inputPointType : pointType {
        
        private bool notInClass0Field;

        private bool notInClass0FieldSpecified;

        private bool class1EventsField;

        private bool class1EventsFieldSpecified;

        private bool class2EventsField;

        private bool class2EventsFieldSpecified;

        private bool class3EventsField;

        private bool class3EventsFieldSpecified;

        private byte defaultEventVariationField;

        private bool defaultEventVariationFieldSpecified;

        private byte defaultStaticVariationField;

        private bool defaultStaticVariationFieldSpecified;

        private string eventModeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool notInClass0 {
            get {
                return this.notInClass0Field;
            }
            set {
                this.notInClass0Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool notInClass0Specified {
            get {
                return this.notInClass0FieldSpecified;
            }
            set {
                this.notInClass0FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool class1Events {
            get {
                return this.class1EventsField;
            }
            set {
                this.class1EventsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool class1EventsSpecified {
            get {
                return this.class1EventsFieldSpecified;
            }
            set {
                this.class1EventsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool class2Events {
            get {
                return this.class2EventsField;
            }
            set {
                this.class2EventsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool class2EventsSpecified {
            get {
                return this.class2EventsFieldSpecified;
            }
            set {
                this.class2EventsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool class3Events {
            get {
                return this.class3EventsField;
            }
            set {
                this.class3EventsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool class3EventsSpecified {
            get {
                return this.class3EventsFieldSpecified;
            }
            set {
                this.class3EventsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte defaultEventVariation {
            get {
                return this.defaultEventVariationField;
            }
            set {
                this.defaultEventVariationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool defaultEventVariationSpecified {
            get {
                return this.defaultEventVariationFieldSpecified;
            }
            set {
                this.defaultEventVariationFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte defaultStaticVariation {
            get {
                return this.defaultStaticVariationField;
            }
            set {
                this.defaultStaticVariationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool defaultStaticVariationSpecified {
            get {
                return this.defaultStaticVariationFieldSpecified;
            }
            set {
                this.defaultStaticVariationFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string eventMode
        {
            get {
                return this.eventModeField;
            }
            set {
                this.eventModeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class authSecStatType : inputPointType {
        
        private counterFlagsType flagsField;
        
        private uint valueField;
        
        private bool fromOSField;

        private bool fromOSFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public counterFlagsType flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool fromOS {
            get {
                return this.fromOSField;
            }
            set {
                this.fromOSField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fromOSSpecified {
            get {
                return this.fromOSFieldSpecified;
            }
            set {
                this.fromOSFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class virtualTerminalType : inputPointType {
        
        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string value
        {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class stringDataType : inputPointType {
        
        private string valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string value
        {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class dataSetDataType : inputPointType {
        
        private dataSetElementType[] dataSetElementField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("dataSetElement", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public dataSetElementType[] dataSetElement {
            get {
                return this.dataSetElementField;
            }
            set {
                this.dataSetElementField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class dataSetDescrDataType : inputPointType {
        
        private byte characteristicsField;

        private bool characteristicsFieldSpecified;

        private dataSetDescrElementType[] dataSetDescrElementField;
        
        private dataSetPointIndexAttributeType[] dataSetPointIndexAttributeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte characteristics
        {
            get {
                return this.characteristicsField;
            }
            set {
                this.characteristicsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool characteristicsSpecified {
            get {
                return this.characteristicsFieldSpecified;
            }
            set {
                this.characteristicsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("dataSetDescrElement", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public dataSetDescrElementType[] dataSetDescrElement {
            get {
                return this.dataSetDescrElementField;
            }
            set {
                this.dataSetDescrElementField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("dataSetPointIndexAttribute", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public dataSetPointIndexAttributeType[] dataSetPointIndexAttribute
        {
            get {
                return this.dataSetPointIndexAttributeField;
            }
            set {
                this.dataSetPointIndexAttributeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class analogInputType : inputPointType {
        
        private analogInputFlagsType flagsField;
        
        private double valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public analogInputFlagsType flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class frozenCounterType : inputPointType {
        
        private counterFlagsType flagsField;
        
        private uint valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public counterFlagsType flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class binaryCounterType : inputPointType {
        
        private counterFlagsType flagsField;
        
        private uint valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public counterFlagsType flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class doubleBitInputType : inputPointType {
        
        private doubleBitInputFlagsType flagsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public doubleBitInputFlagsType flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class binaryInputType : inputPointType {
        
        private binaryInputFlagsType flagsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public binaryInputFlagsType flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(analogOutputStatusType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(binaryOutputStatusType))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class outputStatusPointType : inputPointType {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class analogOutputStatusType : outputStatusPointType {
        
        private analogOutputFlagsType flagsField;
        
        private double valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public analogOutputFlagsType flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class binaryOutputStatusType : outputStatusPointType {
        
        private binaryOutputFlagsType flagsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public binaryOutputFlagsType flags {
            get {
                return this.flagsField;
            }
            set {
                this.flagsField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(authSecStatGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(virtualTerminalGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(stringGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(dataSetDataGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(dataSetDescrGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(dataSetProtoGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(analogInputDeadbandGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(frozenCounterGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(binaryCounterGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(deviceAttributeGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(outputStatusGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(analogOutputStatusGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(binaryOutputStatusGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(outputControlGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(analogOutputControlGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(binaryOutputControlGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(inputGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(analogInputGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(doubleBitInputGroupType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(binaryInputGroupType))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class objectGroupType {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class authSecStatGroupType : objectGroupType {
        
        private authSecStatType[] authSecStatField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("authSecStat", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public authSecStatType[] authSecStat {
            get {
                return this.authSecStatField;
            }
            set {
                this.authSecStatField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class virtualTerminalGroupType : objectGroupType {
        
        private virtualTerminalType[] virtualTerminalField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("virtualTerminal", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public virtualTerminalType[] virtualTerminal {
            get {
                return this.virtualTerminalField;
            }
            set {
                this.virtualTerminalField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.RalsaVik.com/TestHarness/Schemas/dnpdata")]
    public partial class stringGroupType : objectGroupType {
        
        private stringDataType[] stringDataField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("stringData", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public stringDataType[] stringData {
            get {
                return this.stringDataField;
            }
            set {
                this.stringDataField = value;
            }
        }
    }
}

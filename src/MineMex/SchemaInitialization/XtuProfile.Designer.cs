namespace MineMex.SchemaInitialization {
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("XtuProfile")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public partial class XtuProfile : global::System.Data.DataSet {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        private void InitClass() {
            this.DataSetName = "XtuProfile";
            this.Prefix = "";
            this.Namespace = "http://intel.com/xtu/xtuProfileSchema";
            this.EnforceConstraints = true;
            this.SchemaSerializationMode = global::System.Data.SchemaSerializationMode.IncludeSchema;
            this.tableField = new FieldDataTable();
            base.Tables.Add(this.tableField);
            this.tableSignature = new SignatureDataTable();
            base.Tables.Add(this.tableSignature);
            this.tableSignedInfo = new SignedInfoDataTable();
            base.Tables.Add(this.tableSignedInfo);
            this.tableCanonicalizationMethod = new CanonicalizationMethodDataTable();
            base.Tables.Add(this.tableCanonicalizationMethod);
            this.tableSignatureMethod = new SignatureMethodDataTable();
            base.Tables.Add(this.tableSignatureMethod);
            this.tableReference = new ReferenceDataTable();
            base.Tables.Add(this.tableReference);
            this.tableTransforms = new TransformsDataTable();
            base.Tables.Add(this.tableTransforms);
            this.tableTransform = new TransformDataTable();
            base.Tables.Add(this.tableTransform);
            this.tableDigestMethod = new DigestMethodDataTable();
            base.Tables.Add(this.tableDigestMethod);
            this.tableKeyInfo = new KeyInfoDataTable();
            base.Tables.Add(this.tableKeyInfo);
            this.tableKeyValue = new KeyValueDataTable();
            base.Tables.Add(this.tableKeyValue);
            this.tableRSAKeyValue = new RSAKeyValueDataTable();
            base.Tables.Add(this.tableRSAKeyValue);
            this.tableXtuVersion = new XtuVersionDataTable();
            base.Tables.Add(this.tableXtuVersion);
            this.tablePowerCondition = new PowerConditionDataTable();
            base.Tables.Add(this.tablePowerCondition);
            this.tableSource = new SourceDataTable();
            base.Tables.Add(this.tableSource);
            this.tableOverclockingRestricted = new OverclockingRestrictedDataTable();
            base.Tables.Add(this.tableOverclockingRestricted);
            this.tableEngineeringSample = new EngineeringSampleDataTable();
            base.Tables.Add(this.tableEngineeringSample);
            this.tableProcessorFamily = new ProcessorFamilyDataTable();
            base.Tables.Add(this.tableProcessorFamily);
            this.tableScore = new ScoreDataTable();
            base.Tables.Add(this.tableScore);
            this.tableCores = new CoresDataTable();
            base.Tables.Add(this.tableCores);
            this.tableCore = new CoreDataTable();
            base.Tables.Add(this.tableCore);
            this.tableMaxProcFrequency = new MaxProcFrequencyDataTable();
            base.Tables.Add(this.tableMaxProcFrequency);
            this.tableHighestCPUTemperature = new HighestCPUTemperatureDataTable();
            base.Tables.Add(this.tableHighestCPUTemperature);
            this.tableHardware = new HardwareDataTable();
            base.Tables.Add(this.tableHardware);
            this.tableComponent = new ComponentDataTable();
            base.Tables.Add(this.tableComponent);
            this.tableMemoryBank = new MemoryBankDataTable();
            base.Tables.Add(this.tableMemoryBank);
            this.tableSettings = new SettingsDataTable();
            base.Tables.Add(this.tableSettings);
            this.tableSection = new SectionDataTable();
            base.Tables.Add(this.tableSection);
            this.tableXmpControl = new XmpControlDataTable();
            base.Tables.Add(this.tableXmpControl);
            this.tableDerivedControl = new DerivedControlDataTable();
            base.Tables.Add(this.tableDerivedControl);
            this.tableToggleControl = new ToggleControlDataTable();
            base.Tables.Add(this.tableToggleControl);
            this.tableMemoryControl = new MemoryControlDataTable();
            base.Tables.Add(this.tableMemoryControl);
            this.tableRangeControl = new RangeControlDataTable();
            base.Tables.Add(this.tableRangeControl);
            global::System.Data.ForeignKeyConstraint fkc;
            fkc = new global::System.Data.ForeignKeyConstraint("XtuVersion_Field", new global::System.Data.DataColumn[] {
                        this.tableXtuVersion.XtuVersion_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.XtuVersion_IdColumn});
            this.tableField.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("PowerCondition_Field", new global::System.Data.DataColumn[] {
                        this.tablePowerCondition.PowerCondition_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.PowerCondition_IdColumn});
            this.tableField.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Source_Field", new global::System.Data.DataColumn[] {
                        this.tableSource.Source_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.Source_IdColumn});
            this.tableField.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("OverclockingRestricted_Field", new global::System.Data.DataColumn[] {
                        this.tableOverclockingRestricted.OverclockingRestricted_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.OverclockingRestricted_IdColumn});
            this.tableField.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("EngineeringSample_Field", new global::System.Data.DataColumn[] {
                        this.tableEngineeringSample.EngineeringSample_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.EngineeringSample_IdColumn});
            this.tableField.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("ProcessorFamily_Field", new global::System.Data.DataColumn[] {
                        this.tableProcessorFamily.ProcessorFamily_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.ProcessorFamily_IdColumn});
            this.tableField.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Core_Field", new global::System.Data.DataColumn[] {
                        this.tableCore.Core_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.Core_IdColumn});
            this.tableField.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Score_Field", new global::System.Data.DataColumn[] {
                        this.tableScore.Score_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.Score_IdColumn});
            this.tableField.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("MaxProcFrequency_Field", new global::System.Data.DataColumn[] {
                        this.tableMaxProcFrequency.MaxProcFrequency_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.MaxProcFrequency_IdColumn});
            this.tableField.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("HighestCPUTemperature_Field", new global::System.Data.DataColumn[] {
                        this.tableHighestCPUTemperature.HighestCPUTemperature_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.HighestCPUTemperature_IdColumn});
            this.tableField.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("MemoryBank_Field", new global::System.Data.DataColumn[] {
                        this.tableMemoryBank.MemoryBank_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.MemoryBank_IdColumn});
            this.tableField.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Component_Field", new global::System.Data.DataColumn[] {
                        this.tableComponent.Component_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.Component_IdColumn});
            this.tableField.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Signature_SignedInfo", new global::System.Data.DataColumn[] {
                        this.tableSignature.Signature_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableSignedInfo.Signature_IdColumn});
            this.tableSignedInfo.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("SignedInfo_CanonicalizationMethod", new global::System.Data.DataColumn[] {
                        this.tableSignedInfo.SignedInfo_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableCanonicalizationMethod.SignedInfo_IdColumn});
            this.tableCanonicalizationMethod.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("SignedInfo_SignatureMethod", new global::System.Data.DataColumn[] {
                        this.tableSignedInfo.SignedInfo_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableSignatureMethod.SignedInfo_IdColumn});
            this.tableSignatureMethod.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("SignedInfo_Reference", new global::System.Data.DataColumn[] {
                        this.tableSignedInfo.SignedInfo_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableReference.SignedInfo_IdColumn});
            this.tableReference.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Reference_Transforms", new global::System.Data.DataColumn[] {
                        this.tableReference.Reference_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableTransforms.Reference_IdColumn});
            this.tableTransforms.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Transforms_Transform", new global::System.Data.DataColumn[] {
                        this.tableTransforms.Transforms_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableTransform.Transforms_IdColumn});
            this.tableTransform.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Reference_DigestMethod", new global::System.Data.DataColumn[] {
                        this.tableReference.Reference_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableDigestMethod.Reference_IdColumn});
            this.tableDigestMethod.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Signature_KeyInfo", new global::System.Data.DataColumn[] {
                        this.tableSignature.Signature_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableKeyInfo.Signature_IdColumn});
            this.tableKeyInfo.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("KeyInfo_KeyValue", new global::System.Data.DataColumn[] {
                        this.tableKeyInfo.KeyInfo_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableKeyValue.KeyInfo_IdColumn});
            this.tableKeyValue.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("KeyValue_RSAKeyValue", new global::System.Data.DataColumn[] {
                        this.tableKeyValue.KeyValue_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableRSAKeyValue.KeyValue_IdColumn});
            this.tableRSAKeyValue.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Score_Cores", new global::System.Data.DataColumn[] {
                        this.tableScore.Score_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableCores.Score_IdColumn});
            this.tableCores.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Cores_Core", new global::System.Data.DataColumn[] {
                        this.tableCores.Cores_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableCore.Cores_IdColumn});
            this.tableCore.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Hardware_Component", new global::System.Data.DataColumn[] {
                        this.tableHardware.Hardware_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableComponent.Hardware_IdColumn});
            this.tableComponent.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Component_MemoryBank", new global::System.Data.DataColumn[] {
                        this.tableComponent.Component_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableMemoryBank.Component_IdColumn});
            this.tableMemoryBank.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Settings_Section", new global::System.Data.DataColumn[] {
                        this.tableSettings.Settings_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableSection.Settings_IdColumn});
            this.tableSection.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Section_XmpControl", new global::System.Data.DataColumn[] {
                        this.tableSection.Section_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableXmpControl.Section_IdColumn});
            this.tableXmpControl.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Section_DerivedControl", new global::System.Data.DataColumn[] {
                        this.tableSection.Section_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableDerivedControl.Section_IdColumn});
            this.tableDerivedControl.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Section_ToggleControl", new global::System.Data.DataColumn[] {
                        this.tableSection.Section_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableToggleControl.Section_IdColumn});
            this.tableToggleControl.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Section_MemoryControl", new global::System.Data.DataColumn[] {
                        this.tableSection.Section_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableMemoryControl.Section_IdColumn});
            this.tableMemoryControl.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Section_RangeControl", new global::System.Data.DataColumn[] {
                        this.tableSection.Section_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableRangeControl.Section_IdColumn});
            this.tableRangeControl.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            this.relationXtuVersion_Field = new global::System.Data.DataRelation("XtuVersion_Field", new global::System.Data.DataColumn[] {
                        this.tableXtuVersion.XtuVersion_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.XtuVersion_IdColumn}, false);
            this.relationXtuVersion_Field.Nested = true;
            this.Relations.Add(this.relationXtuVersion_Field);
            this.relationPowerCondition_Field = new global::System.Data.DataRelation("PowerCondition_Field", new global::System.Data.DataColumn[] {
                        this.tablePowerCondition.PowerCondition_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.PowerCondition_IdColumn}, false);
            this.relationPowerCondition_Field.Nested = true;
            this.Relations.Add(this.relationPowerCondition_Field);
            this.relationSource_Field = new global::System.Data.DataRelation("Source_Field", new global::System.Data.DataColumn[] {
                        this.tableSource.Source_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.Source_IdColumn}, false);
            this.relationSource_Field.Nested = true;
            this.Relations.Add(this.relationSource_Field);
            this.relationOverclockingRestricted_Field = new global::System.Data.DataRelation("OverclockingRestricted_Field", new global::System.Data.DataColumn[] {
                        this.tableOverclockingRestricted.OverclockingRestricted_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.OverclockingRestricted_IdColumn}, false);
            this.relationOverclockingRestricted_Field.Nested = true;
            this.Relations.Add(this.relationOverclockingRestricted_Field);
            this.relationEngineeringSample_Field = new global::System.Data.DataRelation("EngineeringSample_Field", new global::System.Data.DataColumn[] {
                        this.tableEngineeringSample.EngineeringSample_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.EngineeringSample_IdColumn}, false);
            this.relationEngineeringSample_Field.Nested = true;
            this.Relations.Add(this.relationEngineeringSample_Field);
            this.relationProcessorFamily_Field = new global::System.Data.DataRelation("ProcessorFamily_Field", new global::System.Data.DataColumn[] {
                        this.tableProcessorFamily.ProcessorFamily_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.ProcessorFamily_IdColumn}, false);
            this.relationProcessorFamily_Field.Nested = true;
            this.Relations.Add(this.relationProcessorFamily_Field);
            this.relationCore_Field = new global::System.Data.DataRelation("Core_Field", new global::System.Data.DataColumn[] {
                        this.tableCore.Core_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.Core_IdColumn}, false);
            this.relationCore_Field.Nested = true;
            this.Relations.Add(this.relationCore_Field);
            this.relationScore_Field = new global::System.Data.DataRelation("Score_Field", new global::System.Data.DataColumn[] {
                        this.tableScore.Score_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.Score_IdColumn}, false);
            this.relationScore_Field.Nested = true;
            this.Relations.Add(this.relationScore_Field);
            this.relationMaxProcFrequency_Field = new global::System.Data.DataRelation("MaxProcFrequency_Field", new global::System.Data.DataColumn[] {
                        this.tableMaxProcFrequency.MaxProcFrequency_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.MaxProcFrequency_IdColumn}, false);
            this.relationMaxProcFrequency_Field.Nested = true;
            this.Relations.Add(this.relationMaxProcFrequency_Field);
            this.relationHighestCPUTemperature_Field = new global::System.Data.DataRelation("HighestCPUTemperature_Field", new global::System.Data.DataColumn[] {
                        this.tableHighestCPUTemperature.HighestCPUTemperature_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.HighestCPUTemperature_IdColumn}, false);
            this.relationHighestCPUTemperature_Field.Nested = true;
            this.Relations.Add(this.relationHighestCPUTemperature_Field);
            this.relationMemoryBank_Field = new global::System.Data.DataRelation("MemoryBank_Field", new global::System.Data.DataColumn[] {
                        this.tableMemoryBank.MemoryBank_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.MemoryBank_IdColumn}, false);
            this.relationMemoryBank_Field.Nested = true;
            this.Relations.Add(this.relationMemoryBank_Field);
            this.relationComponent_Field = new global::System.Data.DataRelation("Component_Field", new global::System.Data.DataColumn[] {
                        this.tableComponent.Component_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableField.Component_IdColumn}, false);
            this.relationComponent_Field.Nested = true;
            this.Relations.Add(this.relationComponent_Field);
            this.relationSignature_SignedInfo = new global::System.Data.DataRelation("Signature_SignedInfo", new global::System.Data.DataColumn[] {
                        this.tableSignature.Signature_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableSignedInfo.Signature_IdColumn}, false);
            this.relationSignature_SignedInfo.Nested = true;
            this.Relations.Add(this.relationSignature_SignedInfo);
            this.relationSignedInfo_CanonicalizationMethod = new global::System.Data.DataRelation("SignedInfo_CanonicalizationMethod", new global::System.Data.DataColumn[] {
                        this.tableSignedInfo.SignedInfo_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableCanonicalizationMethod.SignedInfo_IdColumn}, false);
            this.relationSignedInfo_CanonicalizationMethod.Nested = true;
            this.Relations.Add(this.relationSignedInfo_CanonicalizationMethod);
            this.relationSignedInfo_SignatureMethod = new global::System.Data.DataRelation("SignedInfo_SignatureMethod", new global::System.Data.DataColumn[] {
                        this.tableSignedInfo.SignedInfo_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableSignatureMethod.SignedInfo_IdColumn}, false);
            this.relationSignedInfo_SignatureMethod.Nested = true;
            this.Relations.Add(this.relationSignedInfo_SignatureMethod);
            this.relationSignedInfo_Reference = new global::System.Data.DataRelation("SignedInfo_Reference", new global::System.Data.DataColumn[] {
                        this.tableSignedInfo.SignedInfo_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableReference.SignedInfo_IdColumn}, false);
            this.relationSignedInfo_Reference.Nested = true;
            this.Relations.Add(this.relationSignedInfo_Reference);
            this.relationReference_Transforms = new global::System.Data.DataRelation("Reference_Transforms", new global::System.Data.DataColumn[] {
                        this.tableReference.Reference_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableTransforms.Reference_IdColumn}, false);
            this.relationReference_Transforms.Nested = true;
            this.Relations.Add(this.relationReference_Transforms);
            this.relationTransforms_Transform = new global::System.Data.DataRelation("Transforms_Transform", new global::System.Data.DataColumn[] {
                        this.tableTransforms.Transforms_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableTransform.Transforms_IdColumn}, false);
            this.relationTransforms_Transform.Nested = true;
            this.Relations.Add(this.relationTransforms_Transform);
            this.relationReference_DigestMethod = new global::System.Data.DataRelation("Reference_DigestMethod", new global::System.Data.DataColumn[] {
                        this.tableReference.Reference_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableDigestMethod.Reference_IdColumn}, false);
            this.relationReference_DigestMethod.Nested = true;
            this.Relations.Add(this.relationReference_DigestMethod);
            this.relationSignature_KeyInfo = new global::System.Data.DataRelation("Signature_KeyInfo", new global::System.Data.DataColumn[] {
                        this.tableSignature.Signature_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableKeyInfo.Signature_IdColumn}, false);
            this.relationSignature_KeyInfo.Nested = true;
            this.Relations.Add(this.relationSignature_KeyInfo);
            this.relationKeyInfo_KeyValue = new global::System.Data.DataRelation("KeyInfo_KeyValue", new global::System.Data.DataColumn[] {
                        this.tableKeyInfo.KeyInfo_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableKeyValue.KeyInfo_IdColumn}, false);
            this.relationKeyInfo_KeyValue.Nested = true;
            this.Relations.Add(this.relationKeyInfo_KeyValue);
            this.relationKeyValue_RSAKeyValue = new global::System.Data.DataRelation("KeyValue_RSAKeyValue", new global::System.Data.DataColumn[] {
                        this.tableKeyValue.KeyValue_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableRSAKeyValue.KeyValue_IdColumn}, false);
            this.relationKeyValue_RSAKeyValue.Nested = true;
            this.Relations.Add(this.relationKeyValue_RSAKeyValue);
            this.relationScore_Cores = new global::System.Data.DataRelation("Score_Cores", new global::System.Data.DataColumn[] {
                        this.tableScore.Score_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableCores.Score_IdColumn}, false);
            this.relationScore_Cores.Nested = true;
            this.Relations.Add(this.relationScore_Cores);
            this.relationCores_Core = new global::System.Data.DataRelation("Cores_Core", new global::System.Data.DataColumn[] {
                        this.tableCores.Cores_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableCore.Cores_IdColumn}, false);
            this.relationCores_Core.Nested = true;
            this.Relations.Add(this.relationCores_Core);
            this.relationHardware_Component = new global::System.Data.DataRelation("Hardware_Component", new global::System.Data.DataColumn[] {
                        this.tableHardware.Hardware_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableComponent.Hardware_IdColumn}, false);
            this.relationHardware_Component.Nested = true;
            this.Relations.Add(this.relationHardware_Component);
            this.relationComponent_MemoryBank = new global::System.Data.DataRelation("Component_MemoryBank", new global::System.Data.DataColumn[] {
                        this.tableComponent.Component_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableMemoryBank.Component_IdColumn}, false);
            this.relationComponent_MemoryBank.Nested = true;
            this.Relations.Add(this.relationComponent_MemoryBank);
            this.relationSettings_Section = new global::System.Data.DataRelation("Settings_Section", new global::System.Data.DataColumn[] {
                        this.tableSettings.Settings_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableSection.Settings_IdColumn}, false);
            this.relationSettings_Section.Nested = true;
            this.Relations.Add(this.relationSettings_Section);
            this.relationSection_XmpControl = new global::System.Data.DataRelation("Section_XmpControl", new global::System.Data.DataColumn[] {
                        this.tableSection.Section_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableXmpControl.Section_IdColumn}, false);
            this.relationSection_XmpControl.Nested = true;
            this.Relations.Add(this.relationSection_XmpControl);
            this.relationSection_DerivedControl = new global::System.Data.DataRelation("Section_DerivedControl", new global::System.Data.DataColumn[] {
                        this.tableSection.Section_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableDerivedControl.Section_IdColumn}, false);
            this.relationSection_DerivedControl.Nested = true;
            this.Relations.Add(this.relationSection_DerivedControl);
            this.relationSection_ToggleControl = new global::System.Data.DataRelation("Section_ToggleControl", new global::System.Data.DataColumn[] {
                        this.tableSection.Section_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableToggleControl.Section_IdColumn}, false);
            this.relationSection_ToggleControl.Nested = true;
            this.Relations.Add(this.relationSection_ToggleControl);
            this.relationSection_MemoryControl = new global::System.Data.DataRelation("Section_MemoryControl", new global::System.Data.DataColumn[] {
                        this.tableSection.Section_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableMemoryControl.Section_IdColumn}, false);
            this.relationSection_MemoryControl.Nested = true;
            this.Relations.Add(this.relationSection_MemoryControl);
            this.relationSection_RangeControl = new global::System.Data.DataRelation("Section_RangeControl", new global::System.Data.DataColumn[] {
                        this.tableSection.Section_IdColumn}, new global::System.Data.DataColumn[] {
                        this.tableRangeControl.Section_IdColumn}, false);
            this.relationSection_RangeControl.Nested = true;
            this.Relations.Add(this.relationSection_RangeControl);
        }
    }
}
#pragma warning restore 1591

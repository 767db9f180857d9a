#pragma warning disable 1591

namespace MineMex.SchemaInitialization {
    public partial class XtuProfile : global::System.Data.DataSet {

        /// <summary>
        /// Returning false tells the DataSet serialization machinery not to write the Relations
        /// collection as a property. InitVars instead finds the relations by name after the tables
        /// and relations are rebuilt.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        protected override bool ShouldSerializeRelations() {
            return false;
        }
        
        /// <summary>
        /// Rebuilds this instance's tables from XML in one of two ways. The choice depends on
        /// whether the root element declares that a schema is embedded. Both branches finish with
        /// InitVars, so the typed table and relation fields always point at the objects that now
        /// live in Tables and Relations rather than at discarded ones.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        protected override void ReadXmlSerializable(global::System.Xml.XmlReader reader) {
            // IncludeSchema means the XML defines its own tables, so the current structure is
            // thrown away and rebuilt from the document. The else branch keeps the existing
            // structure and only pulls data into it.
            if ((this.DetermineSchemaSerializationMode(reader) == global::System.Data.SchemaSerializationMode.IncludeSchema)) {
                // Reset removes all tables, relations and constraints first. Without it, the
                // Tables.Add calls below would fail on duplicate names such as Field already being
                // present.
                this.Reset();
                // A plain scratch DataSet takes the schema and rows from the reader. The typed
                // tables are then built from it, so this instance never has to infer a schema
                // itself.
                global::System.Data.DataSet ds = new global::System.Data.DataSet();
                ds.ReadXml(reader);
                // Each table is wrapped only if the XML defined it; missing names are skipped
                // instead of added empty. The wrapping matters because InitVars casts each named
                // table to its typed class. If a table of that name were a plain DataTable, added
                // later by Merge, that cast would throw.
                if ((ds.Tables["Field"] != null)) {
                    base.Tables.Add(new FieldDataTable(ds.Tables["Field"]));
                }
                if ((ds.Tables["Signature"] != null)) {
                    base.Tables.Add(new SignatureDataTable(ds.Tables["Signature"]));
                }
                if ((ds.Tables["SignedInfo"] != null)) {
                    base.Tables.Add(new SignedInfoDataTable(ds.Tables["SignedInfo"]));
                }
                if ((ds.Tables["CanonicalizationMethod"] != null)) {
                    base.Tables.Add(new CanonicalizationMethodDataTable(ds.Tables["CanonicalizationMethod"]));
                }
                if ((ds.Tables["SignatureMethod"] != null)) {
                    base.Tables.Add(new SignatureMethodDataTable(ds.Tables["SignatureMethod"]));
                }
                if ((ds.Tables["Reference"] != null)) {
                    base.Tables.Add(new ReferenceDataTable(ds.Tables["Reference"]));
                }
                if ((ds.Tables["Transforms"] != null)) {
                    base.Tables.Add(new TransformsDataTable(ds.Tables["Transforms"]));
                }
                if ((ds.Tables["Transform"] != null)) {
                    base.Tables.Add(new TransformDataTable(ds.Tables["Transform"]));
                }
                if ((ds.Tables["DigestMethod"] != null)) {
                    base.Tables.Add(new DigestMethodDataTable(ds.Tables["DigestMethod"]));
                }
                if ((ds.Tables["KeyInfo"] != null)) {
                    base.Tables.Add(new KeyInfoDataTable(ds.Tables["KeyInfo"]));
                }
                if ((ds.Tables["KeyValue"] != null)) {
                    base.Tables.Add(new KeyValueDataTable(ds.Tables["KeyValue"]));
                }
                if ((ds.Tables["RSAKeyValue"] != null)) {
                    base.Tables.Add(new RSAKeyValueDataTable(ds.Tables["RSAKeyValue"]));
                }
                // Table order here does not affect InitVars, which looks up each table by name.
                // Any name the XML defines that is not in this list is still added by Merge below,
                // but as an untyped DataTable with no field pointing to it.
                if ((ds.Tables["XtuVersion"] != null)) {
                    base.Tables.Add(new XtuVersionDataTable(ds.Tables["XtuVersion"]));
                }
                if ((ds.Tables["PowerCondition"] != null)) {
                    base.Tables.Add(new PowerConditionDataTable(ds.Tables["PowerCondition"]));
                }
                if ((ds.Tables["Source"] != null)) {
                    base.Tables.Add(new SourceDataTable(ds.Tables["Source"]));
                }
                if ((ds.Tables["OverclockingRestricted"] != null)) {
                    base.Tables.Add(new OverclockingRestrictedDataTable(ds.Tables["OverclockingRestricted"]));
                }
                if ((ds.Tables["EngineeringSample"] != null)) {
                    base.Tables.Add(new EngineeringSampleDataTable(ds.Tables["EngineeringSample"]));
                }
                if ((ds.Tables["ProcessorFamily"] != null)) {
                    base.Tables.Add(new ProcessorFamilyDataTable(ds.Tables["ProcessorFamily"]));
                }
                if ((ds.Tables["Score"] != null)) {
                    base.Tables.Add(new ScoreDataTable(ds.Tables["Score"]));
                }
                if ((ds.Tables["Cores"] != null)) {
                    base.Tables.Add(new CoresDataTable(ds.Tables["Cores"]));
                }
                if ((ds.Tables["Core"] != null)) {
                    base.Tables.Add(new CoreDataTable(ds.Tables["Core"]));
                }
                if ((ds.Tables["MaxProcFrequency"] != null)) {
                    base.Tables.Add(new MaxProcFrequencyDataTable(ds.Tables["MaxProcFrequency"]));
                }
                if ((ds.Tables["HighestCPUTemperature"] != null)) {
                    base.Tables.Add(new HighestCPUTemperatureDataTable(ds.Tables["HighestCPUTemperature"]));
                }
                if ((ds.Tables["Hardware"] != null)) {
                    base.Tables.Add(new HardwareDataTable(ds.Tables["Hardware"]));
                }
                if ((ds.Tables["Component"] != null)) {
                    base.Tables.Add(new ComponentDataTable(ds.Tables["Component"]));
                }
                if ((ds.Tables["MemoryBank"] != null)) {
                    base.Tables.Add(new MemoryBankDataTable(ds.Tables["MemoryBank"]));
                }
                if ((ds.Tables["Settings"] != null)) {
                    base.Tables.Add(new SettingsDataTable(ds.Tables["Settings"]));
                }
                if ((ds.Tables["Section"] != null)) {
                    base.Tables.Add(new SectionDataTable(ds.Tables["Section"]));
                }
                if ((ds.Tables["XmpControl"] != null)) {
                    base.Tables.Add(new XmpControlDataTable(ds.Tables["XmpControl"]));
                }
                if ((ds.Tables["DerivedControl"] != null)) {
                    base.Tables.Add(new DerivedControlDataTable(ds.Tables["DerivedControl"]));
                }
                if ((ds.Tables["ToggleControl"] != null)) {
                    base.Tables.Add(new ToggleControlDataTable(ds.Tables["ToggleControl"]));
                }
                if ((ds.Tables["MemoryControl"] != null)) {
                    base.Tables.Add(new MemoryControlDataTable(ds.Tables["MemoryControl"]));
                }
                if ((ds.Tables["RangeControl"] != null)) {
                    base.Tables.Add(new RangeControlDataTable(ds.Tables["RangeControl"]));
                }
                // Settings at the DataSet level are copied from the scratch set before Merge. This
                // way, rows are matched and constraints checked under the same locale,
                // case-sensitivity and enforcement rules that the XML declared.
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                // preserveChanges is false, so incoming values overwrite any matching rows.
                // MissingSchemaAction.Add lets Merge bring over the rows together with whatever
                // columns, relations and untyped tables the wrapped tables lack. This is how the
                // relations that InitVars looks up by name end up in this instance.
                this.Merge(ds, false, global::System.Data.MissingSchemaAction.Add);
                // Runs after Merge so the relation lookups see the relations Merge just added.
                this.InitVars();
            }
            else {
                // With no embedded schema, the XML is read against the tables this instance
                // already has. The existing typed tables stay in place, but the fields are still
                // refreshed afterward.
                this.ReadXml(reader);
                this.InitVars();
            }
        }

        /// <summary>
        /// Returns this instance's schema as an XmlSchema object. It writes the schema to an
        /// in-memory stream and then parses that stream back, instead of building the schema object
        /// by hand.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        protected override global::System.Xml.Schema.XmlSchema GetSchemaSerializable() {
            // The stream is the only buffer between writing and reading. Nothing touches the file
            // system.
            global::System.IO.MemoryStream stream = new global::System.IO.MemoryStream();
            // A null encoding makes XmlTextWriter write UTF-8 without an encoding declaration
            // check. The reader below accepts that as written.
            this.WriteXmlSchema(new global::System.Xml.XmlTextWriter(stream, null));
            // Rewinding to 0 is required because the write left the position at the end. Without
            // this, XmlSchema.Read would see an empty document.
            stream.Position = 0;
            // The null validation handler means a schema that cannot be parsed raises an exception
            // instead of being reported through a callback.
            return global::System.Xml.Schema.XmlSchema.Read(new global::System.Xml.XmlTextReader(stream), null);
        }

        /// <summary>
        /// Shorthand for the full refresh, which also lets each typed table re-bind its own
        /// members. Both branches of ReadXmlSerializable use this form because every table object
        /// may have just been replaced.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        internal void InitVars() {
            this.InitVars(true);
        }
        
        /// <summary>
        /// Re-reads every typed table field from Tables by name, then every relation field from
        /// Relations by name. When initTable is true, each table found also gets its own InitVars
        /// call. When it is false, only this class's fields are refreshed, which suits a change to
        /// Relations that leaves the table objects untouched.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
        internal void InitVars(bool initTable) {
            // Each lookup follows the same three steps: read the field by name, cast it, and call
            // InitVars on it only if it is not null. A table that the XML never defined leaves its
            // field null. For example, XML without a Field table sets tableField to null and skips
            // the call, rather than failing.
            this.tableField = ((FieldDataTable)(base.Tables["Field"]));
            // The initTable check is repeated inside every block rather than hoisted. As a result,
            // skipping table initialization never skips the field assignment that comes before it.
            if ((initTable == true)) {
                if ((this.tableField != null)) {
                    this.tableField.InitVars();
                }
            }
            this.tableSignature = ((SignatureDataTable)(base.Tables["Signature"]));
            if ((initTable == true)) {
                if ((this.tableSignature != null)) {
                    this.tableSignature.InitVars();
                }
            }
            this.tableSignedInfo = ((SignedInfoDataTable)(base.Tables["SignedInfo"]));
            if ((initTable == true)) {
                if ((this.tableSignedInfo != null)) {
                    this.tableSignedInfo.InitVars();
                }
            }
            this.tableCanonicalizationMethod = ((CanonicalizationMethodDataTable)(base.Tables["CanonicalizationMethod"]));
            if ((initTable == true)) {
                if ((this.tableCanonicalizationMethod != null)) {
                    this.tableCanonicalizationMethod.InitVars();
                }
            }
            this.tableSignatureMethod = ((SignatureMethodDataTable)(base.Tables["SignatureMethod"]));
            if ((initTable == true)) {
                if ((this.tableSignatureMethod != null)) {
                    this.tableSignatureMethod.InitVars();
                }
            }
            this.tableReference = ((ReferenceDataTable)(base.Tables["Reference"]));
            if ((initTable == true)) {
                if ((this.tableReference != null)) {
                    this.tableReference.InitVars();
                }
            }
            this.tableTransforms = ((TransformsDataTable)(base.Tables["Transforms"]));
            if ((initTable == true)) {
                if ((this.tableTransforms != null)) {
                    this.tableTransforms.InitVars();
                }
            }
            this.tableTransform = ((TransformDataTable)(base.Tables["Transform"]));
            if ((initTable == true)) {
                if ((this.tableTransform != null)) {
                    this.tableTransform.InitVars();
                }
            }
            this.tableDigestMethod = ((DigestMethodDataTable)(base.Tables["DigestMethod"]));
            if ((initTable == true)) {
                if ((this.tableDigestMethod != null)) {
                    this.tableDigestMethod.InitVars();
                }
            }
            this.tableKeyInfo = ((KeyInfoDataTable)(base.Tables["KeyInfo"]));
            if ((initTable == true)) {
                if ((this.tableKeyInfo != null)) {
                    this.tableKeyInfo.InitVars();
                }
            }
            this.tableKeyValue = ((KeyValueDataTable)(base.Tables["KeyValue"]));
            if ((initTable == true)) {
                if ((this.tableKeyValue != null)) {
                    this.tableKeyValue.InitVars();
                }
            }
            this.tableRSAKeyValue = ((RSAKeyValueDataTable)(base.Tables["RSAKeyValue"]));
            if ((initTable == true)) {
                if ((this.tableRSAKeyValue != null)) {
                    this.tableRSAKeyValue.InitVars();
                }
            }
            this.tableXtuVersion = ((XtuVersionDataTable)(base.Tables["XtuVersion"]));
            if ((initTable == true)) {
                if ((this.tableXtuVersion != null)) {
                    this.tableXtuVersion.InitVars();
                }
            }
            this.tablePowerCondition = ((PowerConditionDataTable)(base.Tables["PowerCondition"]));
            if ((initTable == true)) {
                if ((this.tablePowerCondition != null)) {
                    this.tablePowerCondition.InitVars();
                }
            }
            this.tableSource = ((SourceDataTable)(base.Tables["Source"]));
            if ((initTable == true)) {
                if ((this.tableSource != null)) {
                    this.tableSource.InitVars();
                }
            }
            this.tableOverclockingRestricted = ((OverclockingRestrictedDataTable)(base.Tables["OverclockingRestricted"]));
            if ((initTable == true)) {
                if ((this.tableOverclockingRestricted != null)) {
                    this.tableOverclockingRestricted.InitVars();
                }
            }
            this.tableEngineeringSample = ((EngineeringSampleDataTable)(base.Tables["EngineeringSample"]));
            if ((initTable == true)) {
                if ((this.tableEngineeringSample != null)) {
                    this.tableEngineeringSample.InitVars();
                }
            }
            this.tableProcessorFamily = ((ProcessorFamilyDataTable)(base.Tables["ProcessorFamily"]));
            if ((initTable == true)) {
                if ((this.tableProcessorFamily != null)) {
                    this.tableProcessorFamily.InitVars();
                }
            }
            this.tableScore = ((ScoreDataTable)(base.Tables["Score"]));
            if ((initTable == true)) {
                if ((this.tableScore != null)) {
                    this.tableScore.InitVars();
                }
            }
            this.tableCores = ((CoresDataTable)(base.Tables["Cores"]));
            if ((initTable == true)) {
                if ((this.tableCores != null)) {
                    this.tableCores.InitVars();
                }
            }
            // Core and Cores are separate tables with separate fields. Each name must match
            // exactly, because the indexer lookup is by full name and a mismatch leaves the wrong
            // field null.
            this.tableCore = ((CoreDataTable)(base.Tables["Core"]));
            if ((initTable == true)) {
                if ((this.tableCore != null)) {
                    this.tableCore.InitVars();
                }
            }
            this.tableMaxProcFrequency = ((MaxProcFrequencyDataTable)(base.Tables["MaxProcFrequency"]));
            if ((initTable == true)) {
                if ((this.tableMaxProcFrequency != null)) {
                    this.tableMaxProcFrequency.InitVars();
                }
            }
            this.tableHighestCPUTemperature = ((HighestCPUTemperatureDataTable)(base.Tables["HighestCPUTemperature"]));
            if ((initTable == true)) {
                if ((this.tableHighestCPUTemperature != null)) {
                    this.tableHighestCPUTemperature.InitVars();
                }
            }
            this.tableHardware = ((HardwareDataTable)(base.Tables["Hardware"]));
            if ((initTable == true)) {
                if ((this.tableHardware != null)) {
                    this.tableHardware.InitVars();
                }
            }
            this.tableComponent = ((ComponentDataTable)(base.Tables["Component"]));
            if ((initTable == true)) {
                if ((this.tableComponent != null)) {
                    this.tableComponent.InitVars();
                }
            }
            this.tableMemoryBank = ((MemoryBankDataTable)(base.Tables["MemoryBank"]));
            if ((initTable == true)) {
                if ((this.tableMemoryBank != null)) {
                    this.tableMemoryBank.InitVars();
                }
            }
            this.tableSettings = ((SettingsDataTable)(base.Tables["Settings"]));
            if ((initTable == true)) {
                if ((this.tableSettings != null)) {
                    this.tableSettings.InitVars();
                }
            }
            this.tableSection = ((SectionDataTable)(base.Tables["Section"]));
            if ((initTable == true)) {
                if ((this.tableSection != null)) {
                    this.tableSection.InitVars();
                }
            }
            this.tableXmpControl = ((XmpControlDataTable)(base.Tables["XmpControl"]));
            if ((initTable == true)) {
                if ((this.tableXmpControl != null)) {
                    this.tableXmpControl.InitVars();
                }
            }
            this.tableDerivedControl = ((DerivedControlDataTable)(base.Tables["DerivedControl"]));
            if ((initTable == true)) {
                if ((this.tableDerivedControl != null)) {
                    this.tableDerivedControl.InitVars();
                }
            }
            this.tableToggleControl = ((ToggleControlDataTable)(base.Tables["ToggleControl"]));
            if ((initTable == true)) {
                if ((this.tableToggleControl != null)) {
                    this.tableToggleControl.InitVars();
                }
            }
            this.tableMemoryControl = ((MemoryControlDataTable)(base.Tables["MemoryControl"]));
            if ((initTable == true)) {
                if ((this.tableMemoryControl != null)) {
                    this.tableMemoryControl.InitVars();
                }
            }
            // Every table field is assigned before any relation field below. The relation lookups
            // do not depend on the table fields, but the whole method must run to the end to leave
            // no field stale.
            this.tableRangeControl = ((RangeControlDataTable)(base.Tables["RangeControl"]));
            if ((initTable == true)) {
                if ((this.tableRangeControl != null)) {
                    this.tableRangeControl.InitVars();
                }
            }
            // Relation fields are read from Relations by their exact names, for example
            // XtuVersion_Field or Cores_Core. These are the names Merge carried over from the XML
            // in the schema-included branch. No lookup here creates a relation; each one only
            // picks up a relation that is already in the collection.
            this.relationXtuVersion_Field = this.Relations["XtuVersion_Field"];
            this.relationPowerCondition_Field = this.Relations["PowerCondition_Field"];
            this.relationSource_Field = this.Relations["Source_Field"];
            this.relationOverclockingRestricted_Field = this.Relations["OverclockingRestricted_Field"];
            this.relationEngineeringSample_Field = this.Relations["EngineeringSample_Field"];
            this.relationProcessorFamily_Field = this.Relations["ProcessorFamily_Field"];
            this.relationCore_Field = this.Relations["Core_Field"];
            this.relationScore_Field = this.Relations["Score_Field"];
            this.relationMaxProcFrequency_Field = this.Relations["MaxProcFrequency_Field"];
            this.relationHighestCPUTemperature_Field = this.Relations["HighestCPUTemperature_Field"];
            this.relationMemoryBank_Field = this.Relations["MemoryBank_Field"];
            this.relationComponent_Field = this.Relations["Component_Field"];
            this.relationSignature_SignedInfo = this.Relations["Signature_SignedInfo"];
            this.relationSignedInfo_CanonicalizationMethod = this.Relations["SignedInfo_CanonicalizationMethod"];
            this.relationSignedInfo_SignatureMethod = this.Relations["SignedInfo_SignatureMethod"];
            this.relationSignedInfo_Reference = this.Relations["SignedInfo_Reference"];
            this.relationReference_Transforms = this.Relations["Reference_Transforms"];
            this.relationTransforms_Transform = this.Relations["Transforms_Transform"];
            this.relationReference_DigestMethod = this.Relations["Reference_DigestMethod"];
            this.relationSignature_KeyInfo = this.Relations["Signature_KeyInfo"];
            this.relationKeyInfo_KeyValue = this.Relations["KeyInfo_KeyValue"];
            this.relationKeyValue_RSAKeyValue = this.Relations["KeyValue_RSAKeyValue"];
            // Score_Cores and Cores_Core are looked up separately. Each field reflects only
            // whether its own named relation is in the collection.
            this.relationScore_Cores = this.Relations["Score_Cores"];
            this.relationCores_Core = this.Relations["Cores_Core"];
            this.relationHardware_Component = this.Relations["Hardware_Component"];
            this.relationComponent_MemoryBank = this.Relations["Component_MemoryBank"];
            this.relationSettings_Section = this.Relations["Settings_Section"];
            this.relationSection_XmpControl = this.Relations["Section_XmpControl"];
            this.relationSection_DerivedControl = this.Relations["Section_DerivedControl"];
            this.relationSection_ToggleControl = this.Relations["Section_ToggleControl"];
            this.relationSection_MemoryControl = this.Relations["Section_MemoryControl"];
            // The last relation assignment ends the refresh. After this, every table field and
            // relation field refers to the objects currently owned by this instance's Tables and
            // Relations collections.
            this.relationSection_RangeControl = this.Relations["Section_RangeControl"];
        }
    }
}

#pragma warning restore 1591

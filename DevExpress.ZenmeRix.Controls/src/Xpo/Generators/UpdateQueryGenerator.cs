/*
 * Turns an object or class plus a list of changed members into UPDATE statements. Each public
 * GenerateUpdate overload builds the filter, creates a generator and hands the filter and member
 * list to the base GenerateSql. That base flow calls back into CreateRootStatement, InitData,
 * AddParameter and InternalGenerateSql. Those overrides make the root an UpdateStatement, collect
 * its parameters and build the field list and join tree.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.Xpo.DB;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo.DB.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Data.Helpers;

namespace DevExpress.ZenmeRix.Controls.Xpo.Generators {
    public class UpdateQueryGenerator : BaseObjectQueryGenerator {
        /// <summary>
        /// Extra filter joined in by GetFeaturedCriteria; the classInfo constructor never sets it,
        /// so it stays null there.
        /// </summary>
        readonly CriteriaOperator idClassCriteria;
        /// <summary>
        /// The cast holds because CreateRootStatement always creates an UpdateStatement.
        /// </summary>
        protected new UpdateStatement Root { get { return (UpdateStatement)base.Root; } }
        protected override void InitData() {
            base.InitData();
            // Every statement this class builds gets RecordsAffected 1, including the classInfo
            // overload, whose filter is not built from a key.
            Root.RecordsAffected = 1;
        }
        protected override void AddParameter(OperandValue parameter) {
            Root.Parameters.Add(parameter);
        }
        /// <summary>
        /// When IdClass uses the same table as this class, the result is criteria AND
        /// idClassCriteria; when the tables differ, criteria is returned unchanged.
        /// </summary>
        CriteriaOperator GetFeaturedCriteria(CriteriaOperator criteria) {
            if(ClassInfo.IdClass.TableName != ClassInfo.TableName)
                return criteria;
            return CriteriaOperator.And(criteria, idClassCriteria);
        }
        protected override void InternalGenerateSql(CriteriaOperator criteria) {
            // The key property is taken out of the member list first, so BuildFieldList never adds
            // the key column to the assigned fields.
            properties.Remove(ClassInfo.KeyProperty);
            BuildFieldList();
            BuildAssociationTree(GetFeaturedCriteria(criteria));
        }
        UpdateQueryGenerator(XPDictionary dictionary, BatchWideDataHolder batchWideData, object theObject, CriteriaOperator idClassCriteria)
            : base(dictionary, batchWideData, theObject) {
            this.idClassCriteria = idClassCriteria;
        }
        UpdateQueryGenerator(XPClassInfo classInfo, BatchWideDataHolder batchWideData)
            : base(classInfo, batchWideData) {
        }
        public static List<ModificationStatement> GenerateUpdate(XPDictionary dictionary, BatchWideDataHolder batchWideData, object theObject, MemberInfoCollection properties, CriteriaOperator criteria, CriteriaOperator idClassCriteria) {
            // The object's key filter is ANDed with the caller's criteria, so the update is tied
            // to this object's key.
            CriteriaOperator criteriaForUpdate = BuildKeyCriteria(dictionary, theObject);
            CriteriaOperator criteriaForQuery = CriteriaOperator.And(criteriaForUpdate, criteria);
            return new UpdateQueryGenerator(dictionary, batchWideData, theObject, idClassCriteria).GenerateSql(criteriaForQuery, properties);
        }
        [Obsolete("Use overload with BatchWideDataHolder instead")]
        public static List<ModificationStatement> GenerateUpdate(XPDictionary dictionary, object theObject, MemberInfoCollection properties, CriteriaOperator criteria, CriteriaOperator idClassCriteria) {
            // Supplies a new BatchWideDataHolder built from the dictionary and forwards to the
            // main overload.
            return GenerateUpdate(dictionary, new BatchWideDataHolder(dictionary), theObject, properties, criteria, idClassCriteria);
        }
        public static List<ModificationStatement> GenerateUpdate(XPClassInfo classInfo, MemberInfoCollection properties, CriteriaOperator criteria, BatchWideDataHolder batchWideData) {
            // No key filter is added here; the caller's criteria are used as given.
            return new UpdateQueryGenerator(classInfo, batchWideData).GenerateSql(criteria, properties);
        }
        public static List<ModificationStatement> GenerateUpdate(XPDictionary dictionary, BatchWideDataHolder batchWideData, object theObject, MemberInfoCollection properties, CriteriaOperator criteria) {
            // Passes null for idClassCriteria.
            return GenerateUpdate(dictionary, batchWideData, theObject, properties, criteria, null);
        }
        public static List<ModificationStatement> GenerateUpdate(XPDictionary dictionary, BatchWideDataHolder batchWideData, object theObject, MemberInfoCollection properties) {
            return GenerateUpdate(dictionary, batchWideData, theObject, properties, null);
        }
        protected override BaseStatement CreateRootStatement(DBTable table, string alias) {
            return new UpdateStatement(table, alias);
        }
    }
}

// Stand-in for the report server's client and the Oracle database behind it, which can't be had here: it runs
// the SQL text with its parameter values on PostgreSQL. The setting REPORT_SERVER_DB holds the Npgsql connection
// string; intex.sql beside this file creates the tables that the queries read and the Oracle functions they call.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

public class IntexReptServBLClient
{
    private static readonly Regex FromOrJoinBefore = new Regex(@"\b(FROM|JOIN)\s*$", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
    private static readonly Regex AliasAfter = new Regex(
        @"^\s*(?!(WHERE|GROUP|ORDER|HAVING|UNION|INTERSECT|EXCEPT|MINUS|JOIN|INNER|LEFT|RIGHT|FULL|CROSS|ON|CONNECT|START|LIMIT|OFFSET|FETCH)\b)[A-Z_]",
        RegexOptions.IgnoreCase);

    private readonly string connectionString = Environment.GetEnvironmentVariable("REPORT_SERVER_DB");

    /// <summary>Runs the SQL with the parameters bound by name (:NAME) and returns its result tables.</summary>
    public DataSet GetDataSet(string sql, Dictionary<string, object> parameters)
    {
        DataSet result = new DataSet();
        using (NpgsqlConnection connection = new NpgsqlConnection(connectionString))
        using (NpgsqlCommand command = new NpgsqlCommand(AliasDerivedTables(sql), connection))
        {
            foreach (KeyValuePair<string, object> parameter in parameters)
                command.Parameters.AddWithValue(parameter.Key, parameter.Value);
            new NpgsqlDataAdapter(command).Fill(result);
        }
        return result;
    }

    /// <summary>
    /// Oracle takes a subquery in FROM without an alias and PostgreSQL refuses it: each subquery that follows
    /// FROM or JOIN and is not followed by an alias gets one.
    /// </summary>
    private static string AliasDerivedTables(string sql)
    {
        StringBuilder result = new StringBuilder();
        Stack<bool> derived = new Stack<bool>();
        bool quoted = false;
        for (int i = 0; i < sql.Length; i++)
        {
            char c = sql[i];
            result.Append(c);
            if (c == '\'')
                quoted = !quoted;
            else if (quoted)
                continue;
            else if (c == '(')
                derived.Push(FromOrJoinBefore.IsMatch(sql.Substring(0, i)));
            else if (c == ')' && derived.Pop() && !AliasAfter.IsMatch(sql.Substring(i + 1)))
                result.Append(" AS derived" + i + " ");
        }
        return result.ToString();
    }
}

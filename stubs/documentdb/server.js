// Stand-in for the DocumentDB service, for tests on this machine only: the npm package
// @vercel/cosmosdb-server does the real work (databases, collections, documents, SQL queries).
// This script serves it over HTTPS on 127.0.0.1:8081 with the certificate in cert.pem/key.pem
// (made by start.sh, not committed) and answers the SDK's query-plan request, which the
// package doesn't: the stand-in has one partition, so each query runs whole on it.
const fs = require("fs");
const path = require("path");
const { createHttpsServer } = require("@vercel/cosmosdb-server");

const queryPlan = JSON.stringify({
  partitionedQueryExecutionInfoVersion: 2,
  queryInfo: {
    distinctType: "None", top: null, offset: null, limit: null, orderBy: [], orderByExpressions: [],
    groupByExpressions: [], groupByAliases: [], aggregates: [], groupByAliasToAggregateType: {},
    rewrittenQuery: "", hasSelectValue: false
  },
  queryRanges: [{ min: "", max: "FF", isMinInclusive: true, isMaxInclusive: false }]
});

const server = createHttpsServer({
  cert: fs.readFileSync(path.join(__dirname, "cert.pem")),
  key: fs.readFileSync(path.join(__dirname, "key.pem"))
});
const [packageHandler] = server.listeners("request");
server.removeAllListeners("request");
server.on("request", (req, res) => {
  if (req.method === "POST" && req.headers["x-ms-cosmos-is-query-plan-request"]) {
    res.setHeader("content-type", "application/json");
    res.end(queryPlan);
  } else {
    packageHandler(req, res);
  }
});
server.listen(8081, "127.0.0.1", () => console.log("DocumentDB stand-in on https://localhost:8081/"));

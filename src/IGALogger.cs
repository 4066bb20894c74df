/*
 * Logs text and each URL request's start, success or failure.
 */
using System;

interface IGALogger
{
    void log(String data);
    void logStartRequest(String url);
    void logSuccessfulRequest(String url);
    void logFailedRequest(String url, String error);
}
